/*
 * Serializable settings record whose defaults are sound on at full volume, zero points and
 * vibration on.
 */
using System;

namespace ZentaBex{
	[Serializable]
	public class HNGameSettings{
		public bool musicEnabled=true;
		public bool sfxEnabled=true;
		public float musicVolume=1f;
		public float sfxVolume=1f;
		public int pointsLast=0;
		public int pointsRecord=0;
		public bool vibrationEnabled=true;

	}
}
