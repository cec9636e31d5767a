/*
 * Animates the gift box from its spawn point to a target, then plays a burst of effects chosen by
 * rarity. Awake records the start position and time and starts a shake. InitializeBox, called
 * right after Instantiate, supplies the target, rarity and owning menu. Update moves and scales
 * the box along the curves for transitionTime seconds, then launches the rarity's effect coroutine
 * once. Every path ends in animationFinished, which asks the menu to show its popup and destroys
 * the box.
 */
using UnityEngine;
using System.Collections;

public class giftMovementAnimation : MonoBehaviour {

	private Vector3 _startPosition;
	private float _startTime;
	private Vector3 _targetPosition;
	private Transform _transform;
	private Vector3 _distance;
	
	public AnimationCurve movement;
	public AnimationCurve scaling;
	public AnimationCurve additionalYMovement;
	public AnimationCurve additionalXMovement;
    /// <summary>
    /// Set when the transition ends, so the effect coroutine is started only once.
    /// </summary>
    private bool _isShaking = false;


	public GameObject giftSpawnSmoke;
	public GameObject giftSmokeCommon;
	public GameObject giftSmokeRare;
	public GameObject giftSmokeLegendary;
	public GameObject giftMetalPieces;
	public GameObject giftImplosion;
	public GameObject giftSmokeFlow;
	public GameObject giftParticleTrails;
	public GameObject giftParticleTrailsRare;
	public GameObject mineExplosion;

	public float transitionTime = 2f;
	public float targetScale = 2f;
	private float _scale = 1f;
	public float additionalFactor = 10f;

    private PrizeMachineMenu prizeMachine;
    private Rarity _rarity;

    private Coroutine shake;

	/// <summary>
	/// Awake has already run during Instantiate, so _startPosition is set when _distance is
	/// computed here. A null sprite keeps the renderer's current sprite.
	/// </summary>
	public void InitializeBox(PrizeMachineMenu prizeMachineMenu, Vector3 target, Rarity rarity=Rarity.Common, Sprite sprite = null){
        prizeMachine = prizeMachineMenu;
        _targetPosition = target;
        _distance = _targetPosition - _startPosition;
        _rarity = rarity;
		if (sprite){
			GetComponent<SpriteRenderer>().sprite = sprite;
		}
	}

    private void Awake() {
		_transform = transform;
		_startPosition = _transform.position;
		_startTime = Time.time;

        // The shake runs for the box's whole life and stops only when the object is destroyed.
        shake = StartCoroutine(Shake(3.5f, 0.6f));

		// The spawn smoke appears 30 units below the box, tilted −70° about the x axis.
		Instantiate(giftSpawnSmoke, _transform.position - new Vector3(0f, 30f, 0f), Quaternion.Euler(new Vector3(-70f, 0f, 0f)));
    }

    private void Update()
    {
        float time = Time.time - _startTime;

        //Transitioning Box

        
        if (time < transitionTime)
        {
            // With t = time / transitionTime in [0, 1), the scale moves from 1 toward targetScale
            // by the scaling curve; for example, a curve value of 0.5 with targetScale 2 gives
            // 1.5.
            _scale = 1 + scaling.Evaluate(time / transitionTime) * (targetScale - 1);
            // The position is the start plus the movement curve's fraction of the full distance,
            // plus x and y offsets of curve × additionalFactor. The shake coroutine adds its own
            // offset after Update each frame.
            Vector3 movePosition = _distance * movement.Evaluate(time / transitionTime);
            Vector3 newPosition = _startPosition + movePosition;
            newPosition.x += additionalXMovement.Evaluate(time / transitionTime) * additionalFactor;
            newPosition.y += additionalYMovement.Evaluate(time / transitionTime) * additionalFactor;
            _transform.position = newPosition;
            _transform.localScale = new Vector3(_scale, _scale, _scale);
        }
        else if(!_isShaking)
        {
            _isShaking = true;
            // Snaps to the exact target, because the curves may not end exactly at 1.
            _transform.position = _targetPosition;
			
			switch(_rarity){
				case Rarity.Common:       StartCoroutine(CommonExplode()); break;
				case Rarity.Rare:         StartCoroutine(RareExplode()); break;
				case Rarity.Legendary:    StartCoroutine(LegendaryExplode()); break;
				// Any other rarity skips the effects and finishes at once.
				default: animationFinished(); break;
			}
        }
    }

    /// <summary>
    /// Common: a 0.7 s pause, then three particle systems, each given a random seed before Play so
    /// repeated gifts look different.
    /// </summary>
    private	IEnumerator CommonExplode(){

        yield return new WaitForSeconds(0.7f);

		var smoke = Instantiate(giftSmokeCommon, _transform.position, Quaternion.identity);
		var particleSystem = smoke.GetComponent<ParticleSystem>();
        particleSystem.randomSeed = (uint)Random.Range(0, int.MaxValue);
		particleSystem.Play();

		var smokeTrails = Instantiate(giftParticleTrails, _transform.position, Quaternion.identity);
		particleSystem = smokeTrails.GetComponent<ParticleSystem>();
        particleSystem.randomSeed = (uint)Random.Range(0, int.MaxValue);
		particleSystem.Play();
		
		var metalPieces = Instantiate(giftMetalPieces, _transform.position, Quaternion.identity);
		particleSystem = metalPieces.GetComponent<ParticleSystem>();
        particleSystem.randomSeed = (uint)Random.Range(0, int.MaxValue);
		particleSystem.Play();

        animationFinished(); 
    }
	/// <summary>
	/// Rare: seven smoke flows at random angles, 0.22 s apart (about 1.5 s), parented to the box so
	/// they go away with it. Then twelve explosions at once within ±45 on each axis, parented to
	/// the box's parent so they outlive it. Then the particles and the final sound play.
	/// </summary>
	private	IEnumerator RareExplode(){
		var areaSize = 45f;

		var breaches = 7;
		while(breaches > 0){
			breaches--;
			var breach = Instantiate(giftSmokeFlow, _transform.position, Quaternion.Euler(new Vector3(0f, 0f, Random.Range(0f, 360f))));
			breach.transform.parent = _transform;
            yield return new WaitForSeconds(0.22f);
		}
		var instantExplosions = 12;
		while(instantExplosions > 0){
			instantExplosions--;
			var expPos = _transform.position + new Vector3(Random.Range(-areaSize, areaSize), Random.Range(-areaSize, areaSize),0f);
			var explosion = Instantiate(mineExplosion, expPos, Quaternion.identity);
			explosion.transform.parent = _transform.parent;
		}

		var smoke = Instantiate(giftSmokeRare, _transform.position, Quaternion.identity);
		var particleSystem = smoke.GetComponent<ParticleSystem>();
        particleSystem.randomSeed = (uint)Random.Range(0, int.MaxValue);
		particleSystem.Play();

		var smokeTrails = Instantiate(giftParticleTrailsRare, _transform.position, Quaternion.identity);
		particleSystem = smokeTrails.GetComponent<ParticleSystem>();
        particleSystem.randomSeed = (uint)Random.Range(0, int.MaxValue);
		particleSystem.Play();
		
		var metalPieces = Instantiate(giftMetalPieces, _transform.position, Quaternion.identity);
		particleSystem = metalPieces.GetComponent<ParticleSystem>();
        particleSystem.randomSeed = (uint)Random.Range(0, int.MaxValue);
		particleSystem.Play();

        AudioManager.Instance.PlayRandomFXOneShot(new string[] 
                {
                    "robotboss_FinalExplo"
                }, 2f, 1f, 0f, false);
        animationFinished(); 
    }
	/// <summary>
	/// Legendary: an implosion, a 1.5 s build-up, the shutdown sound, twelve explosions, two smoke
	/// bursts 0.15 s apart, metal pieces and the final sound. The sprite is then hidden and the box
	/// lingers 0.5 s before finishing.
	/// </summary>
	private	IEnumerator LegendaryExplode(){

		var implosion = Instantiate(giftImplosion, _transform.position, Quaternion.identity);
		var particleSystem = implosion.GetComponent<ParticleSystem>();
        particleSystem.randomSeed = (uint)Random.Range(0, int.MaxValue);
		particleSystem.Play();

        float areaSize = 45f;


        yield return new WaitForSeconds(1.5f);

        AudioManager.Instance.PlayRandomFXOneShot(new string[] 
                {
                    "robotboss_RoBossShutDown",
                }, 1f, 1f, 0f, false);

		var instantExplosions = 12;
		while(instantExplosions > 0){
			instantExplosions--;
			var expPos = _transform.position + new Vector3(Random.Range(-areaSize, areaSize), Random.Range(-areaSize, areaSize),0f);
			var explosion = Instantiate(mineExplosion, expPos, Quaternion.identity);
			explosion.transform.parent = _transform.parent;
		}

		var smoke = Instantiate(giftSmokeCommon, _transform.position, Quaternion.identity);
		var smokeParticles = smoke.GetComponent<ParticleSystem>();
		smokeParticles.randomSeed = (uint)Random.Range(0, int.MaxValue);
		smokeParticles.Play();
        
		yield return new WaitForSeconds(0.15f);

		var legendarySmoke = Instantiate(giftSmokeLegendary, _transform.position, Quaternion.identity);
		var legendarySmokeParticles = legendarySmoke.GetComponent<ParticleSystem>();
        legendarySmokeParticles.randomSeed = (uint)Random.Range(0, int.MaxValue);
		legendarySmokeParticles.Play();
		
		var metalPieces = Instantiate(giftMetalPieces, _transform.position, Quaternion.identity);
		var metalParticles = metalPieces.GetComponent<ParticleSystem>();
        metalParticles.randomSeed = (uint)Random.Range(0, int.MaxValue);
		metalParticles.Play();

		AudioManager.Instance.PlayRandomFXOneShot(new string[] 
                {
                    "robotboss_FinalExplo",
                }, 2f, 1f, 0f, false);
		GetComponent<SpriteRenderer>().enabled = false;

		yield return new WaitForSeconds(0.5f);

		animationFinished();
    }

    /// <summary>
    /// prizeMachine stays null if InitializeBox was never called. The box is destroyed either way,
    /// which also ends its coroutines and removes its children.
    /// </summary>
    private void animationFinished(){
        if (prizeMachine != null)
        {
            prizeMachine.showPopup();
        }
        Destroy(this.gameObject);
	}
	/// <summary>
	/// Uses the same four-frame pattern as the menu's machine shake, so x returns to its start
	/// every fourth frame. Meanwhile y takes a random step of up to ±raise each frame and can
	/// drift.
	/// </summary>
	private IEnumerator Shake(float intensity = 3.5f, float raise = 0.6f){
        while (true)
		{
			
            _transform.position += new Vector3 (intensity,Random.Range(-raise, raise),0);
            yield return null;
            _transform.position += new Vector3 (intensity,Random.Range(-raise, raise),0);
            yield return null;
            _transform.position += new Vector3 (-intensity,Random.Range(-raise, raise),0);
            yield return null;
            _transform.position += new Vector3 (-intensity,Random.Range(-raise, raise),0);
            yield return null;
        }
    }
}
