/*
 * Deals continuous flame damage to ground enemies that stay in the trigger, using the Damage value
 * of the FlameThrower on the linked build. When a hit takes health to zero or below, it moves a
 * free death particle to the enemy and marks the enemy dead. It may also drop a gem, then raises
 * the saved kill count and calls EnemyKill.
 */
using UnityEngine;
using Vectrosity;

public class FlamethrowerProjectile : MonoBehaviour {
    public GameObject build;

    private FlameThrower FlameThrowerComponent;

    private float OriginalSpeed;
    private Vector3 EnemyIceSize;

    void Start()
    {
        FlameThrowerComponent = build.GetComponent<FlameThrower>();

    }



    /// <summary>
    /// This runs on every physics step while the colliders overlap, so Damage is applied per step
    /// rather than once per contact; air enemies are skipped.
    /// </summary>
    void OnTriggerStay(Collider collision)
    {
        if (collision.gameObject.tag == "enemy" && !(collision.GetComponent<Enemy>().air))
        {
            collision.gameObject.GetComponent<Enemy>().health -= FlameThrowerComponent.Damage;
            collision.gameObject.GetComponent<Enemy>().HealthBar.value -= FlameThrowerComponent.Damage;

            if (collision.gameObject.GetComponent<Enemy>().health <= 0)
            {
                GameObject TheDeathParticle = GameObject.FindWithTag("EnemyDeathParticleActive");
                if (TheDeathParticle != null)
                {
                    TheDeathParticle.transform.position = collision.gameObject.transform.position;

                    // Turning the container off and then on restarts its particles even if they
                    // were still playing.
                    TheDeathParticle.GetComponent<EnemyDeathParticle>().container.SetActive(false);

                    TheDeathParticle.GetComponent<EnemyDeathParticle>().container.SetActive(true);

                    TheDeathParticle.GetComponent<EnemyDeathParticle>().DelayTime = 0;

                    // The new tag takes the particle out of the free pool, so the next kill picks
                    // a different one, and it starts the particle's 0.7 s countdown.
                    TheDeathParticle.tag = "EnemyDeathParticle";
                }

                collision.gameObject.GetComponent<Enemy>().alive = false;
                // With the tag changed, the enemy no longer matches the "enemy" check on later
                // steps, so the kill is handled once.
                collision.gameObject.GetComponent<Enemy>().tag = "enemyDead";

                // The integer Range(0, 7) returns 0 to 6, so a gem drops on about one kill in
                // seven.
                int RandomNumber = Random.Range(0, 7);

                if (RandomNumber == 1)
                {
                    GameObject GemObject = (GameObject)Instantiate(build.GetComponent<TowerMain>().GlobalScriptComponent.Gem, new Vector3(1, 0.22f, 5), build.GetComponent<TowerMain>().GlobalScriptComponent.Gem.transform.rotation);
                    GemObject.transform.position = new Vector3(collision.transform.position.x, 0.52f, collision.transform.position.z);
                }

                int EnemiesKilled = PlayerPrefs.GetInt("EnemiesKilled");
                PlayerPrefs.SetInt("EnemiesKilled", EnemiesKilled + 1);

                collision.gameObject.GetComponent<Enemy>().EnemyKill();

            }
        }
    }
}
