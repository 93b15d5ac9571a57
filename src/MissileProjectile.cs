/*
 * Moves one of a tower's missiles and applies its hit. While fired is false, the missile is pinned
 * to the owning tower's fire point. Once the tower sets fired, it locks onto the targeter's
 * current enemy and homes in on it. Trigger contact with an enemy-tagged collider deals the
 * tower's damage, handles a kill, awards money and sets impact, which the tower's ResetTower reads
 * to recycle the missile. The build field must reference the tower object that carries Missile,
 * Targeter, TowerCoins and TowerMain.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissileProjectile : MonoBehaviour
{
	public bool fired;
	public bool impact;
	public GameObject build;
	public GameObject target;
	public GameObject targetlook;
	
    private int TotalMoney;
    
    private AudioSource AudioComponent;
	private Missile MissileComponent;
	private Targeter TargeterComponent;
	private TowerCoins TowerCoinsComponent;

	private Text CoinsCollectText;

	private void Start()
	{
		// The AudioSource is added at runtime, so the missile object does not need one beforehand.
		gameObject.AddComponent<AudioSource> ();
		AudioComponent = GetComponent<AudioSource> ();

		MissileComponent = build.GetComponent<Missile> ();
		TargeterComponent = build.GetComponent<Targeter> ();
		TowerCoinsComponent = build.GetComponent<TowerCoins> ();
		// The coin text is taken from the second child of the tower's CoinsCollect object.
		CoinsCollectText = TowerCoinsComponent.CoinsCollect.transform.GetChild (1).GetComponent<Text> ();
	}

	private void Update()
	{
		// An unfired missile follows the fire point every frame, so it moves with the tower until
		// launched.
		if( fired == false )
		{
			SetProjectileToFirePoint();
		}

		if (fired == true)
		{
			FireProjectile();
		}

	}

	private void SetProjectileToFirePoint()
	{
		transform.position = MissileComponent.FirePoint.transform.position;
	}

	private void FireProjectile()
	{
		// The target is locked only once per flight; ResetTower clears it, so a later launch picks
		// whatever the targeter holds then.
		if( target == null && TargeterComponent.TheTarget)
		{
			target = TargeterComponent.TheTarget.gameObject;
			
            targetlook = target.gameObject.transform.GetChild(0).transform.GetChild(0).gameObject;
		}

		if( target)
		{
			transform.LookAt (targetlook.transform.position);
			// Moves at most FireSpeed units per second without overshooting; for example,
			// FireSpeed 10 at 60 fps moves about 0.17 units per frame.
			transform.position = Vector3.MoveTowards (transform.position, targetlook.transform.position, MissileComponent.FireSpeed * Time.deltaTime);

			// If the enemy dies before contact, impact still lets the tower recycle this missile.
			if (target.GetComponent<Enemy> ().alive == false)
			{
				impact = true;
			}
		}
	}

	private void OnTriggerEnter( Collider collision )
	{
		if(collision.gameObject.tag == "enemy")
		{
			GameObject BlastObject = MissileComponent.Blast;

            if (BlastObject)
            {
                // Switching the blast off and then on restarts the effect even if it is already
                // showing.
                BlastObject.SetActive(false);
                BlastObject.SetActive(true);

				if(!collision.gameObject.GetComponent<Enemy>().air )
				{
					BlastObject.transform.position = collision.transform.position;
				}
				else
				{
					// Air enemies get the blast one unit above their position.
					BlastObject.transform.position = new Vector3 (collision.gameObject.transform.position.x, collision.transform.position.y + 1f, collision.transform.position.z);
				}
            }

			// Health and the health bar both drop by damage; for example, health 15 with damage 20
			// becomes -5 and counts as a kill.
			collision.gameObject.GetComponent<Enemy> ().health -= MissileComponent.damage;
			collision.gameObject.GetComponent<Enemy> ().HealthBar.value -= MissileComponent.damage;

			if (collision.gameObject.GetComponent<Enemy> ().health <= 0) 
			{
				build.GetComponent<TowerMain>().GlobalScriptComponent.SoundsComponent.GetComponent<AudioSource>().PlayOneShot
				(
					build.GetComponent<TowerMain>().GlobalScriptComponent.SoundsComponent.EnemyDeathSound
				);

				if(!collision.gameObject.GetComponent<Enemy>().air )
				{
					// Death particles are pooled by tag: an available one carries the Active tag,
					// and retagging it below keeps the next FindWithTag from returning the same
					// object.
					GameObject EnemyDeathParticle = GameObject.FindWithTag ("EnemyDeathParticleActive");

					if(EnemyDeathParticle != null)
					{
						EnemyDeathParticle.transform.position = collision.gameObject.transform.position;
						EnemyDeathParticle.GetComponent<EnemyDeathParticle> ().container.SetActive (false);
						EnemyDeathParticle.GetComponent<EnemyDeathParticle> ().container.SetActive (true);
						EnemyDeathParticle.GetComponent<EnemyDeathParticle> ().DelayTime = 0;
						EnemyDeathParticle.tag = "EnemyDeathParticle";
					}
				}
				else
				{
					GameObject AirDeathParticle = GameObject.FindWithTag ("AirDeathParticleActive");

					if(AirDeathParticle != null)
					{
						AirDeathParticle.transform.position = new Vector3 (collision.gameObject.transform.position.x, collision.transform.position.y+ 1f, collision.transform.position.z);
						AirDeathParticle.GetComponent<EnemyDeathParticle> ().container.SetActive (false);
						AirDeathParticle.GetComponent<EnemyDeathParticle> ().container.SetActive (true);
						AirDeathParticle.GetComponent<EnemyDeathParticle> ().DelayTime = 0;
						AirDeathParticle.tag = "AirDeathParticle";
					}
				}

				// Once marked dead and retagged, this collider no longer passes the enemy tag
				// check on later contacts.
				collision.GetComponent<Enemy> ().alive = false;
				collision.GetComponent<Enemy> ().tag = "enemyDead";

				int EnemiesDestroyed = PlayerPrefs.GetInt ("EnemiesKilled");
				PlayerPrefs.SetInt ("EnemiesKilled", EnemiesDestroyed + 1);

				fired = false;
				// The dead enemy is dropped from both of the targeter's lists and the current
				// target is cleared, so the targeter can choose a new enemy.
				TargeterComponent.badguys.Remove (collision.gameObject);
				TargeterComponent.airenemies.Remove (collision.gameObject);
				TargeterComponent.TheTarget = null;

				collision.gameObject.GetComponent<Enemy> ().EnemyKill ();
			}
			
            // Each hit, lethal or not, adds 2 money and raises the round counter by one.
            GameObject.FindWithTag("Money").GetComponent<Money>().AddMoney(2);

            int RoundMoneyEarned = PlayerPrefs.GetInt ("RoundMoneyEarned");
            ++RoundMoneyEarned;
            PlayerPrefs.SetInt("RoundMoneyEarned" , RoundMoneyEarned);
			
			// Tells the tower to return this missile to the fire point on its next ResetTower
			// pass.
			impact = true;
        }
    }
}
