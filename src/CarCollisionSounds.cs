using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Serializer;

public class CarCollisionSounds : MonoBehaviour
{
    public string[] crashSoundKeys = { "AutoCrash1", "AutoCrash2", "AutoCrash3", "AutoCrash4" };

    private float _lastSoundTriggered = 0f;
    private float _maxCollisionMagnitude = 220f; // If the collision is stronger than this, plays max volume.
    private float _minCollisionMagnitude = 100f; // If the collision is weaker than this, there is no sound.

    private float _lastWaterSoundTriggered;
    public string enterWaterSoundKey = "WaterIn";
    void OnCollisionEnter2D (Collision2D col)
    {


        float timeSince = Time.time - _lastSoundTriggered;


        // Not to play sound immediately after the last one
        if (timeSince > 0.25f) 
        {
            _lastSoundTriggered = Time.time;

            float collisionMagnitude = col.relativeVelocity.magnitude;
            if (col.relativeVelocity.magnitude > _minCollisionMagnitude) // Only a strong enough collision plays a sound.
            {
                // Normalize the collision magnitude
                float normalizedMagnitude = (collisionMagnitude - _minCollisionMagnitude)/(_maxCollisionMagnitude - _minCollisionMagnitude);
				normalizedMagnitude = Mathf.Clamp(normalizedMagnitude, 0, 0.8f);

				AudioManager.Instance.PlayRandomFXOneShot(crashSoundKeys, normalizedMagnitude, Random.Range(0.8f,1.1f),0,false);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Water"))
        {
            float timeSince = Time.time - _lastWaterSoundTriggered;

            // Water splashes are limited to one every 1.51 s.
            if (timeSince > 1.51f)
            {
                _lastWaterSoundTriggered = Time.time;

                AudioManager.Instance.FXPlayOneShot(enterWaterSoundKey, false);
            }
        }
    }
}
