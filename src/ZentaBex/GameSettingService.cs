/*
 * Keeps audio, score and vibration settings in one HNGameSettings object, which is loaded from a
 * file in Awake through Settings and written back by SaveSettings. Each setter first changes the
 * object in memory. Volume and enable setters also push the result to the music or SFX AudioMixer
 * when that mixer is assigned. Saving happens when the caller asks for it or when
 * autoSaveWhenSetValue is true. Muting sets the mixer parameter to -80 dB, and unmuting applies
 * the stored linear volume again in decibels. The getters and setters read gameSettings without a
 * null check, so they need LoadSettings to have run first.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
namespace ZentaBex{
	public class GameSettingService : Singleton<GameSettingService>{

		[Tooltip("File to save the Game Settings")]
		public string gameSettingsFileName="GameSettings.hnf";

		[Tooltip("If true auto Save Settings when set a value")]
		public bool autoSaveWhenSetValue = false;

		// ============================================
		// VOLUME
		// ============================================
		[Space]
		[Header("Audio Volume and settings")]
		[Space(5)]

		[Tooltip("Music Mixer")]
		public AudioMixer musicMixer;

		[Tooltip("Expososed Volume Parameter for AudioMixer, don't touch if use HNMusicMixer")]
		public string musicMixerExposedParameter="musicVol";

		[Tooltip("SFX Mixer")]
		public AudioMixer sfxMixer;


		[Tooltip("Expososed Volume Parameter for AudioMixer, don't touch if use HNSfxMixer")]
		public string sfxMixerExposedParameter="sfxVol";

		// ============================================
		// Settings save with methods
		// ============================================

		protected HNGameSettings gameSettings;

		// Use this for initialization
		protected override void Awake(){
			Debug.Log ("-[ZENTABEX] Settings Service: Start");

			// Settings load in Awake, so Start here, and Start on other components, finds
			// gameSettings already filled.
			base.Awake ();
			LoadSettings ();
		}

		void Start(){
			
			// Enable/Disable Mixers
			EnableMusic(gameSettings.musicEnabled);
			EnableSfx(gameSettings.sfxEnabled);

		}

		// ============================================
		// LOAD
		// ============================================
		public void LoadSettings(){
			Debug.Log ("-[ZENTABEX] Settings Service: Loading Settings");

			gameSettings = (HNGameSettings)Settings.LoadObjectFromFile (gameSettingsFileName);

			if (gameSettings == null) {
				gameSettings = new HNGameSettings ();
				// A null load result is replaced by defaults and written at once, so the next load
				// finds a file.
				Settings.SaveObjectToFile (gameSettings, gameSettingsFileName);
				Debug.LogWarning ("-[ZENTABEX] Settings Service: No saved file, creating file: " + gameSettingsFileName);
			}

			if (musicMixer != null) {
				Debug.Log ("-[ZENTABEX] Settings Service: Loading Music Mixer values. Volume: " + gameSettings.musicVolume);
				if (!gameSettings.musicEnabled) {
					Debug.Log ("-[ZENTABEX] Settings Service: Loading Music Mixer values. Disabled");
					// While disabled, the mixer gets -80 whatever musicVolume holds; the stored
					// volume is kept for when music is enabled.
					musicMixer.SetFloat (this.musicMixerExposedParameter, -80f);
				}
				else{
					Debug.Log ("-[ZENTABEX] Settings Service: Loading Music Mixer values. Enabled"+ToDecibels (gameSettings.musicVolume));
					// For example, a stored volume of 0.1 gives 20 × log10(0.1) = -20 dB.
					musicMixer.SetFloat (this.musicMixerExposedParameter, ToDecibels (gameSettings.musicVolume));
				}
			}

			// SFX follows the same steps as music, using its own mixer, parameter and fields.
			if (sfxMixer) {
				Debug.Log ("-[ZENTABEX] Settings Service: Loading SFX Mixer values. Volume: " + gameSettings.sfxVolume);
				if (!gameSettings.sfxEnabled) {
					sfxMixer.SetFloat (this.sfxMixerExposedParameter, -80f);
				} else {
					sfxMixer.SetFloat (this.sfxMixerExposedParameter, ToDecibels (gameSettings.sfxVolume));
				}
			}
		}

		/// <summary>
		/// Converts the linear volume to decibels, 20 times its log10, floored at -80 as when muted.
		/// For example, 1 gives 0, 0.5 gives about -6 and 0 gives -80.
		/// </summary>
		static float ToDecibels(float volume){
			return Mathf.Log10 (Mathf.Max (volume, 0.0001f)) * 20f;
		}

		// ============================================
		// SAVE
		// ============================================
		public void SaveSettings(){
			Debug.Log ("-[ZENTABEX] Settings Service: Saving Settings");
			Settings.SaveObjectToFile (gameSettings, gameSettingsFileName);
		}

		// ============================================
		// MUSIC
		// ============================================
		public void EnableMusic(bool enabled, bool save) {

			// Routes to SetMusicOn or SetMusicOff with an explicit save flag; the overload below
			// uses autoSaveWhenSetValue instead.
			if (enabled)
				this.SetMusicOn (save);
			else 
				this.SetMusicOff (save);

		}

		public void EnableMusic(bool enabled){
			if (enabled)
				this.SetMusicOn (this.autoSaveWhenSetValue);
			else 
				this.SetMusicOff (this.autoSaveWhenSetValue);		
		}

		public bool IsMusicEnabled(){
			return this.gameSettings.musicEnabled;
		}

		private void SetMusicOff(bool save){
			// musicVolume is left untouched so SetMusicOn can restore the level from before
			// muting.
			this.gameSettings.musicEnabled = false;

			// Enable/Disable Static Mixer
			if (this.musicMixer != null) {
				musicMixer.SetFloat (this.musicMixerExposedParameter, -80f);
			}

			if (save)
				SaveSettings ();
		}

		private void SetMusicOn(bool save) {

			this.gameSettings.musicEnabled = true;

			// Enable/Disable Static Mixer
			if (this.musicMixer != null) {
				musicMixer.SetFloat (this.musicMixerExposedParameter, ToDecibels (this.gameSettings.musicVolume));
			}
			
			if (save)
				SaveSettings ();
		}

		public void SetMusicVolume(float musicVolume, bool save){
			// No clamping is done: values below 0.0001, including negatives, reach the mixer as
			// -80 dB, and 2 gives about +6 dB.
			this.gameSettings.musicVolume=musicVolume;

			if (this.musicMixer != null) {
				// The mixer is set whether or not musicEnabled is true.
				musicMixer.SetFloat (this.musicMixerExposedParameter, ToDecibels (musicVolume));
			}

			if (save)
				SaveSettings ();
		}

		public void SetMusicVolume(float musicVolume){
			SetMusicVolume (musicVolume, this.autoSaveWhenSetValue);
		}

		public float GetMusicVolume(){
			return this.gameSettings.musicVolume;
		}
		// ============================================
		// SFX
		// ============================================

		public bool IsSFXEnabled(){
			return this.gameSettings.sfxEnabled;
		}

		/// <summary>
		/// Same pattern as EnableMusic: explicit save flag here, autoSaveWhenSetValue in the
		/// single-argument overload.
		/// </summary>
		public void EnableSfx(bool enabled, bool save) {

			if (enabled)
				this.SetSfxOn (save);
			else 
				this.SetSfxOff (save);
		}

		public void EnableSfx(bool enabled){	
			if (enabled)
				this.SetSfxOn (autoSaveWhenSetValue);
			else 
				this.SetSfxOff (autoSaveWhenSetValue);		
		}

		private void SetSfxOff(bool save){
			this.gameSettings.sfxEnabled = false;

			// Enable/Disable Static Mixer
			if (this.sfxMixer != null) {
				// sfxVolume is kept so SetSfxOn can restore it.
				sfxMixer.SetFloat (this.sfxMixerExposedParameter, -80f);
			}

			if (save)
				SaveSettings ();
		}

		private void SetSfxOn(bool save) {

			this.gameSettings.sfxEnabled = true;

			// Enable/Disable Static Mixer
			if (this.sfxMixer != null) {
				sfxMixer.SetFloat (this.sfxMixerExposedParameter, ToDecibels (this.gameSettings.sfxVolume));
			}


			if (save)
				SaveSettings ();
		}

		public void SetSfxVolume(float sfxVolume, bool save){
			// Same range behaviour as SetMusicVolume: not clamped, and anything below 0.0001
			// becomes -80 dB.
			this.gameSettings.sfxVolume=sfxVolume;

			if (this.sfxMixer != null) {
				sfxMixer.SetFloat (this.sfxMixerExposedParameter, ToDecibels (sfxVolume));
			}


			if (save)
				SaveSettings ();
		}

		public void SetSfxVolume(float sfxVolume){
			SetSfxVolume (sfxVolume, this.autoSaveWhenSetValue);
		}


		public float GetSfxVolume(){
			return this.gameSettings.sfxVolume;
		}		

		// ============================================
		// POINTS
		// ============================================
		public int GetPointsLast(){
			return this.gameSettings.pointsLast;
		}

		public void SetPointsLast(int pointsLast){	
			// Stored as given, with no comparison against pointsRecord.
			this.gameSettings.pointsLast = pointsLast;

			if (autoSaveWhenSetValue)
				SaveSettings ();
		}

		public int GetPointsRecord(){
			return this.gameSettings.pointsRecord;
		}

		public void SetPointsRecord(int pointsRecord){	
			// Overwrites the record with any value, lower ones included.
			this.gameSettings.pointsRecord = pointsRecord;

			if (autoSaveWhenSetValue)
				SaveSettings ();
		}

		// ============================================
		// VIBRATION
		// ============================================

		public bool IsVibrationActive(){
			return this.gameSettings.vibrationEnabled;
		}

		public void SetVibration(bool enabled){
			this.gameSettings.vibrationEnabled = enabled;
			if (autoSaveWhenSetValue)
				SaveSettings ();
		}

		/// <summary>
		/// Same as the overload above, but the caller decides whether to save.
		/// </summary>
		public void SetVibration(bool enabled, bool save){
			this.gameSettings.vibrationEnabled = enabled;
			if (save)
				SaveSettings ();
		}



	}

}
// END NAMESPACE
