/*
 * Drives the rising liquid hazard of sudden death: water, acid, pumpkin juice, lava or oil that
 * moves between a low and a high height taken from the Arena. Awake reads the type from the Arena,
 * loads sprites, computes the two heights and instantiates the matching prefab as a child. The
 * ISuddenDeath methods only set the state. FixedUpdate then moves the liquid each physics step and
 * settles it at a limit, while the SwitchFrames coroutine animates the surface of the sprite-based
 * types. Lava and oil use their own prefabs and skip both sprite loading and animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SuddenDeathWater : MonoBehaviour, ISuddenDeath
{
	public enum WaterType
	{
		Water,
		Acid,
		PumpkinJuice,
		Lava,
		Oil
	}
	public WaterType waterType;
	public bool isStatic;
	protected SuddenDeathState state;
	protected Transform _water;
	protected Transform _waterBack1;

	protected SpriteRenderer _waterFrontLeftRenderer;
	protected SpriteRenderer _waterFrontRightRenderer;
	protected SpriteRenderer _waterBackLeftRenderer;
	protected SpriteRenderer _waterBackRightRenderer;

	protected Sprite _frontBottomSprite;
	protected Sprite _frontSprite1;
	protected Sprite _frontSprite2;
	protected Sprite _frontSprite3;
	protected Sprite _backSprite1;
	protected Sprite _backSprite2;
	protected Sprite _backSprite3;

	/// <summary>
	/// Cycles from 1 to 3 and picks the sprite set for the next animation tick.
	/// </summary>
	protected int _currentFrame = 1;
	/// <summary>
	/// Speeds are in units per second; Awake turns them into step vectors, which FixedUpdate scales
	/// by fixedDeltaTime.
	/// </summary>
	protected float _descentSpeed = -2;
	protected float _ascentSpeed = 7;
	private float _fastRetractSpeed = -25;
	private Vector3 _fastRetractStep;
	protected Vector3 _downStep;
	protected Vector3 _upStep;
	protected Vector3 _highestPosition;
	protected Vector3 _lowestPosition;
	protected virtual void Awake()
	{
		string textureName = "water";
		Arena arena = FindObjectOfType<Arena>();
		// The Arena's value replaces any type set in the inspector, so an Arena must exist in the
		// scene.
		waterType = arena.suddenDeathWaterType;
		switch (waterType)
		{
		case WaterType.Water:
			textureName = "water";
			break;
		case WaterType.Acid:
			textureName = "acid";
			break;
		case WaterType.PumpkinJuice:
			textureName = "pumpkinjuice";
			break;
		case WaterType.Lava:
			textureName = "lava";
			break;
		case WaterType.Oil:
			textureName = "oil";
			break;
		}
		// Only the sprite-based types need the seven sprites; the lava and oil prefabs carry their
		// own visuals.
		if(waterType != WaterType.Lava && waterType != WaterType.Oil)
		{
		
			_frontBottomSprite = AssetManager.Instance.GetSprite(textureName + "_front_bottom");
			_frontSprite1 = AssetManager.Instance.GetSprite(textureName + "1_front_top");
			_frontSprite2 = AssetManager.Instance.GetSprite(textureName + "2_front_top");
			_frontSprite3 = AssetManager.Instance.GetSprite(textureName + "3_front_top");
			_backSprite2 = AssetManager.Instance.GetSprite(textureName + "_back2");
			_backSprite1 = AssetManager.Instance.GetSprite(textureName + "_back1");
			_backSprite3 = AssetManager.Instance.GetSprite(textureName + "_back3");


		}

		_downStep = new Vector3(0, _descentSpeed, 0);
		_upStep = new Vector3(0, _ascentSpeed, 0);
		_fastRetractStep = new Vector3(0, _fastRetractSpeed, 0);
		state = SuddenDeathState.Inactive;

		// Lava and oil use a fixed -80, which raises both limits by 40. The other types use the
		// height of their bottom sprite, which lowers the limits by half that height.
		float waterHeight;
		if(waterType == WaterType.Lava || waterType == WaterType.Oil)
		{
			waterHeight = -80;
		}
		else
		{
			waterHeight = _frontBottomSprite.bounds.size.y;
		}
		// Both limits start half the level height below centre, are shifted by half the liquid
		// height, then rise by the arena's limit. Example: with a level height of 600, a liquid
		// height of 80 and a max of 200, the highest y is -300 - 40 + 200 = -140.
		_highestPosition = new Vector3(0, -Utils.GlobalConstants.LevelHeightInPixels / 2f - waterHeight / 2 + arena.maxWaterHeight, 0);
		_lowestPosition = new Vector3(0, -Utils.GlobalConstants.LevelHeightInPixels / 2f - waterHeight / 2 + arena.minWaterHeight, 0);

		if(waterType == WaterType.Lava)
		{
			// Every variant spawns at the lowest position and is parented here, so it is removed
			// along with this object.
			GameObject waterInstance = (GameObject)Instantiate(Resources.Load("Sudden Death Prefabs/Lava"), _lowestPosition, Quaternion.identity);
			_water = waterInstance.transform;
			_water.transform.parent = gameObject.transform;
		}
		else if(waterType == WaterType.Oil)
		{
			GameObject waterInstance = (GameObject)Instantiate(Resources.Load("Sudden Death Prefabs/Oil"), _lowestPosition, Quaternion.identity);
			_water = waterInstance.transform;
			_water.transform.parent = gameObject.transform;
		}
		else
		{
			GameObject waterInstance = (GameObject)Instantiate(Resources.Load("Sudden Death Prefabs/Water"), _lowestPosition, Quaternion.identity);
			_water = waterInstance.transform;
			_water.transform.parent = gameObject.transform;
			// These four renderers are the ones SwitchFrames swaps sprites on.
			_waterFrontLeftRenderer = _water.FindChild("frontLeft").gameObject.GetComponent<SpriteRenderer>();
			_waterBackLeftRenderer = _water.FindChild("backLeft").gameObject.GetComponent<SpriteRenderer>();
			_waterFrontRightRenderer = _water.FindChild("frontRight").gameObject.GetComponent<SpriteRenderer>();
			_waterBackRightRenderer = _water.FindChild("backRight").gameObject.GetComponent<SpriteRenderer>();
			SpriteRenderer frontBottom = _water.FindChild("frontBottom").gameObject.GetComponent<SpriteRenderer>();
			frontBottom.sprite = _frontBottomSprite;
		}
	}

	protected virtual void OnEnable()
	{
		// The coroutine is started by name so OnDisable can stop it by the same name. Re-enabling
		// restarts it from the top while _currentFrame keeps its value.
		StartCoroutine("SwitchFrames");
	}

	protected virtual void OnDisable()
	{
		StopCoroutine("SwitchFrames");
	}

	protected virtual void FixedUpdate()
	{
		// Static liquid never moves, whatever its state.
		if(!isStatic)
		{
			switch (state)
			{
			case SuddenDeathState.Inactive:
				break;
			case SuddenDeathState.Descending:
				_water.position += _downStep * Time.fixedDeltaTime;
				// Each moving state clamps to its limit to absorb overshoot from the last step.
				// Moving down ends Inactive; moving up ends Stationary.
				if(_water.position.y <= _lowestPosition.y)
				{
					_water.position = _lowestPosition;
					state = SuddenDeathState.Inactive;
				}
				break;
			case SuddenDeathState.Ascending:
				_water.position += _upStep * Time.fixedDeltaTime;
				if(_water.position.y >= _highestPosition.y)
				{
					_water.position = _highestPosition;
					state = SuddenDeathState.Stationary;
				}
				break;
			case SuddenDeathState.FastRetracting:
				// Behaves the same as Descending, but at -25 instead of -2 units per second.
				_water.position += _fastRetractStep * Time.fixedDeltaTime;
				if(_water.position.y <= _lowestPosition.y)
				{
					_water.position = _lowestPosition;

					state = SuddenDeathState.Inactive;
				}
				break;
			case SuddenDeathState.Stationary:	
				break;
			default:
				break;
			}
		}
	}

	IEnumerator SwitchFrames()
	{
		// Lava and oil have no frame renderers, so the coroutine ends at once.
		if(waterType == WaterType.Lava || waterType == WaterType.Oil)
		{
			yield break;
		}
		while (true)
		{
			switch (_currentFrame)
			{
			case 1:
				_waterFrontLeftRenderer.sprite = _frontSprite1;
				_waterBackLeftRenderer.sprite = _backSprite1;
				_waterFrontRightRenderer.sprite = _frontSprite1;
				_waterBackRightRenderer.sprite = _backSprite1;
				break;
			case 2:
				_waterFrontLeftRenderer.sprite = _frontSprite2;
				_waterBackLeftRenderer.sprite = _backSprite2;
				_waterFrontRightRenderer.sprite = _frontSprite2;
				_waterBackRightRenderer.sprite = _backSprite2;
				break;
			case 3:
				_waterFrontLeftRenderer.sprite = _frontSprite3;
				_waterBackLeftRenderer.sprite = _backSprite3;
				_waterFrontRightRenderer.sprite = _frontSprite3;
				_waterBackRightRenderer.sprite = _backSprite3;
				break;
			default:
				break;
			}

			_currentFrame++;
			if(_currentFrame > 3)
			{
				_currentFrame = 1;
			}

			// Each frame shows for 0.13 seconds, so a full 1-2-3 cycle takes 0.39 seconds.
			yield return new WaitForSeconds(0.13f);
		}
	}

	#region ISuddenDeath implementation

	public void Retract(bool fastRetract)
	{
		Debug.Log("Water Retract");
		// Liquid that is already down and Inactive ignores a retract.
		if(state != SuddenDeathState.Inactive)
		{
			if(fastRetract)
			{
				state = SuddenDeathState.FastRetracting;
			}
			else
			{
				state = SuddenDeathState.Descending;
			}
		}
	}

	public void Invoke()
	{
		Debug.Log("Water Invoke");
		// Equals compares components exactly, so liquid clamped at the top becomes Stationary and
		// liquid below it rises. Liquid above the top keeps its current state.
		if(_water.position.Equals(_highestPosition))
		{
			state = SuddenDeathState.Stationary;
		}
		else if(_water.position.y < _highestPosition.y)
		{
			state = SuddenDeathState.Ascending;
		}
	}

	public void Stop()
	{
		// Stationary freezes the liquid where it is now, since FixedUpdate does nothing in that
		// state.
		state = SuddenDeathState.Stationary;
	}

	public void Reset()
	{
		// Snaps straight to the bottom with no animation.
		_water.position = _lowestPosition;
		state = SuddenDeathState.Inactive;
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions)
	{
		List<Vector3> freePositions = new List<Vector3>();
		int mask = 16;
		foreach(Vector3 position in positions)
		{
			// A zero radius tests the single point against colliders in the layers of mask 16, and
			// a point overlapped by none is kept. An empty input list gives an empty result.
			Collider2D[] colliders = Physics2D.OverlapCircleAll(position, 0, mask);

			if(colliders.Length == 0)
			{
				freePositions.Add(position);
			}
		}
		return freePositions;
	}

	public Utils.SuddenDeathType GetSuddenDeathType()
	{
		if(isStatic)
		{
			return Utils.SuddenDeathType.StaticWater;
		}
		else
		{
			return Utils.SuddenDeathType.Water;
		}
	}

	#endregion
}
