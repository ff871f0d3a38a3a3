/*
 * Makes a bonus coin a one-time pickup that spins every physics step. The first trigger contact
 * pays an inflated reward to the game controller, plays a sound and shows a floating gold number.
 * After the effect delay, the number and the coin's parent object are destroyed. Start finds scene
 * objects by name and creates the hidden number under the effect layer.
 */
using System.Collections;
using UnityEngine;

public class CoinCollitionController : MonoBehaviour {

	public GameObject effectGoldNumber;

	int coinReward = Constants.BonusCoinRegularPrice;

	/// <summary>
	/// Each trigger contact starts a coroutine. This flag is set before the coroutine's first
	/// yield, so later coroutines end at once.
	/// </summary>
	bool flagDestroying = false;
	
	GameObject effectLayer;
	GameController gameController;
	AudioSource coinGetSFX; 
    Camera camera;
    RectTransform canvasRectTransform;
	GameObject fakeShadow;
    GameObject destroyEffect;
	GameObject destroyEffectRoot;
	GameObject destroyEffectText;
	Animator coinAnimator;
	InflationUtils inflationUtils;

	// Use this for initialization
	void Start () {
		this.effectLayer = GameObject.Find("EffectLayer");
		this.gameController = GameObject.Find("GameController").GetComponent<GameController>();
		this.coinGetSFX = GameObject.Find("SfxBonusCoinGet").GetComponent<AudioSource>();
		this.camera = GameObject.Find("MainCamera").GetComponent<Camera>();
		this.canvasRectTransform = GameObject.Find("CanvasUI").GetComponent<RectTransform>();
		
		this.fakeShadow = transform.Find("FakeShadow").gameObject;
		
		this.destroyEffect = Instantiate(this.effectGoldNumber, this.effectLayer.transform);
      	this.destroyEffect.SetActive(false);
      	this.destroyEffect.transform.SetParent(this.effectLayer.transform);
      	this.destroyEffectRoot = this.destroyEffect.transform.Find("Root").gameObject;
      	this.destroyEffectText = this.destroyEffect.transform.Find("Root/TextGoldNumber").gameObject;
      	
		this.coinAnimator = GetComponent<Animator>();
	}

	// The gold number is not under the coin, so it is removed here when the coin goes untouched.
	void OnDestroy () {
		Destroy(this.destroyEffect);
	}

	void FixedUpdate () {
		// Rotates four degrees per fixed step. At Unity's default 0.02 second step, that is 200
		// degrees per second.
		transform.Rotate(0, 0, 4);
	}

	void OnTriggerEnter2D(Collider2D collision) {
		StartCoroutine(DestroyCoin());
	}

	IEnumerator DestroyCoin() {
		if(this.flagDestroying == true) { yield break; }

		this.inflationUtils = this.gameController.GetInflationUtils();
        this.coinReward = this.inflationUtils.GetCoinsWithInflation(Constants.BonusCoinRegularPrice);
		this.gameController.SendMessage("OnBonusCoinGet", this.coinReward);

        if (this.coinGetSFX != null) { this.coinGetSFX.PlayOneShot(this.coinGetSFX.clip); }
        
		flagDestroying = true;
		coinAnimator.enabled = true;
		
		Destroy(transform.Find("FakeShadow").gameObject);
		// Uses the parent's position, so the coin must sit under a parent, and that parent is what
		// gets destroyed.
		Vector3 pos = this.camera.WorldToScreenPoint(transform.parent.position);
		float canvasScale = canvasRectTransform.localScale.x;
        // The offsets are scaled by the canvas x scale, so the number keeps its place relative to
        // the coin as the canvas scales.
        this.destroyEffectRoot.transform.position = new Vector3(pos.x + 40 * canvasScale, pos.y + 200 * canvasScale, pos.z);
        destroyEffectText.transform.GetComponent<TMPro.TextMeshProUGUI>().text = "+" + this.coinReward.ToString();
        this.destroyEffect.SetActive(true);
        
        yield return new WaitForSeconds(Constants.EffectBonusCoinDestroyAnimation);
        Destroy(this.destroyEffect);
        Destroy(transform.parent.gameObject);
	}

}
