/*
 * Times a pooled death effect. While it carries one of three playing tags it counts seconds. After
 * 0.7 s it hides its container and switches to the matching ...Active tag, which marks it free for
 * a killer such as the flamethrower projectile to find, move, restart and retag.
 */
using UnityEngine;

public class EnemyDeathParticle : MonoBehaviour {

    public bool active;
    public GameObject shadow;
    public GameObject container;

    public float DelayTime;

    void Start () {
        
    }

    void Update () {

        if(tag == "EnemyDeathParticle")
        {
            DelayTime = DelayTime + Time.deltaTime;
        }

        if (tag == "EnemyBubbleDeathParticle")
        {
            DelayTime = DelayTime + Time.deltaTime;
        }

        if (tag == "AirDeathParticle")
        {
            DelayTime = DelayTime + Time.deltaTime;
        }

        // After the reset, DelayTime stays at 0, because the ...Active tags match none of the
        // counting checks above.
        if (DelayTime >= 0.7)
        {
            if (tag == "EnemyDeathParticle")
            {
                tag = "EnemyDeathParticleActive";
            }

            if(tag == "EnemyBubbleDeathParticle")
            {
                tag = "EnemyBubbleDeathParticleActive";
            }

            if(tag == "AirDeathParticle")
            {
                tag = "AirDeathParticleActive";
            }

            container.SetActive(false);
            DelayTime = 0;
        }

    }

    }
