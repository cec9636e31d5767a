/*
 * Lowers a spike bar from above the screen down to the bottom of the view as a sudden-death
 * hazard, then raises it again. Invoke, Retract, Stop and Reset only set a state and the bar's
 * visibility. FixedUpdate then moves the bar each physics step by a per-second velocity and clamps
 * it at both ends, switching to Stationary at the bottom and back to Inactive, hidden, at the top.
 * GetFreeSpawnPositions keeps only the spawn points that have no layer-8 collider nearby.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuddenDeathSpikes : MonoBehaviour, ISuddenDeath
{
	/// <summary>
	/// Speeds are in units per second and are multiplied by Time.fixedDeltaTime each step; for
	/// example, 10 × 0.02 s gives 0.2 units per step.
	/// </summary>
	private float _descentSpeed = -10.0f;
	private float _ascentSpeed = 2.0f;
	private float _fastRetractSpeed = 25.0f;
	
	private SuddenDeathState _state;
	
	private GameObject _spikes;
	private Transform _spikesTransform;
	
	private Vector3 _downStep;
	private Vector3 _upStep;
	private Vector3 _fastRetractStep;
	private Vector3 _highestPosition;
	private Vector3 _lowestPosition;
	
	void Awake()
	{
		_downStep = new Vector3(0.0f, _descentSpeed, 0.0f);
		_upStep = new Vector3(0.0f, _ascentSpeed, 0.0f);
		_fastRetractStep = new Vector3(0.0f, _fastRetractSpeed, 0.0f);
		
		_state = SuddenDeathState.Inactive;
		
		Vector3 viewEdge = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1.0f, Camera.main.nearClipPlane));
		// Parking point 50 units above the top centre of the view, so the hidden bar starts off
		// screen.
		_highestPosition = viewEdge + new Vector3(0.0f, 50.0f, 0.0f);
		
		viewEdge = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.0f, Camera.main.nearClipPlane));   
		_lowestPosition = viewEdge;
		
		_spikes = (GameObject)Instantiate(Resources.Load("Sudden Death Prefabs/Spikes"), _highestPosition, Quaternion.identity);
		_spikes.transform.parent = gameObject.transform;
		_spikesTransform = _spikes.transform;
		
		_spikes.SetActive(false);
	}
	
	void FixedUpdate()
	{
		switch (_state)
		{
		    case SuddenDeathState.Inactive:
			{
				break;
			}
			
			case SuddenDeathState.Descending:
			{
				_spikesTransform.position += _downStep * Time.fixedDeltaTime;
				
				// The clamp stops any overshoot and sets the position exactly equal to
				// _lowestPosition, which Invoke later tests.
				if (_spikesTransform.position.y <= _lowestPosition.y)
				{
					_spikesTransform.position = _lowestPosition;
					_state = SuddenDeathState.Stationary;
				}
				
				break;
			}
				
			case SuddenDeathState.Ascending:
			{
				_spikesTransform.position += (_upStep * Time.fixedDeltaTime);
				
				if (_spikesTransform.position.y >= _highestPosition.y)
				{
					_spikesTransform.position = _highestPosition;
					_state = SuddenDeathState.Inactive;
					_spikes.SetActive(false);
				}
				
				break;
			}
				
			// Same path as Ascending but at 25 units per second instead of 2, so a fast retract is
			// 12.5 times quicker.
			case SuddenDeathState.FastRetracting:
			{
				_spikesTransform.position += (_fastRetractStep * Time.fixedDeltaTime);
				
				if (_spikesTransform.position.y >= _highestPosition.y)
				{
					_spikesTransform.position = _highestPosition;
					_state = SuddenDeathState.Inactive;
					_spikes.SetActive(false);
				}
				
				break;
			}
				
			case SuddenDeathState.Stationary:
			{
				break;
			}
			
			default:
			{
				break;
			}
		}
	}
	
    public void Retract(bool fastRetract)
    {
		// Ignored while Inactive, so a hidden bar is never set moving upward.
		if (_state != SuddenDeathState.Inactive)
		{
			if (fastRetract)
			{
				_state = SuddenDeathState.FastRetracting;
			}
			else
			{
				_state = SuddenDeathState.Ascending;
			}
		}
	}
	
	public void Invoke()
	{
		// Exact equality holds after the bottom clamp; any position above the bottom starts a
		// descent, and a position below it leaves the state unchanged.
		if (_spikesTransform.position.Equals(_lowestPosition))
		{
			_state = SuddenDeathState.Stationary;
		}
		else if (_spikesTransform.position.y > _lowestPosition.y)
		{
			_state = SuddenDeathState.Descending;
		}
		
		_spikes.SetActive(true);
	}
	
	public void Stop()
	{
		// Freezes the bar where it is, even partway down, and keeps it visible.
		_state = SuddenDeathState.Stationary;
	}
	
	public void Reset()
	{
		_spikesTransform.position = _highestPosition;
		_state = SuddenDeathState.Inactive;
		_spikes.SetActive(false);
	}
	
	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions)
	{
		List<Vector3> freeSpawnPositions = new List<Vector3>();
		
		// Selects only physics layer 8, and a point counts as free when no such collider lies
		// within 50 units.
		int layerMask = 1 << 8;
		
		foreach (Vector3 position in positions)
		{
			 Collider2D[] colliders = Physics2D.OverlapCircleAll(position, 50.0f, layerMask);
			 if (colliders.Length == 0)
			 {
				 freeSpawnPositions.Add(position);
			 }
		}
		
		return freeSpawnPositions;
	}
	
	public Utils.SuddenDeathType GetSuddenDeathType()
	{
		return Utils.SuddenDeathType.Spikes;
	}
}
