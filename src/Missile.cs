/*
 * Drives a turret that aims at the targeter's current enemy and fires two reusable missile objects
 * in turn. Each frame, Update advances a shot timer and turns the turret mesh toward a child point
 * of the target. It fires when the timer reaches FireDelay: FireTower launches the first missile
 * if it is idle, otherwise the second. The missiles set impact when they are done, and ResetTower,
 * run every active frame, returns those missiles to the fire point and clears their flags for
 * reuse.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
	public GameObject FirePoint, TurretMesh, Range;
	public GameObject[] Projectiles;
	public GameObject Blast;
	public int damage;
	public float FireSpeed, FireDelay;
	public bool active;
	public float FireDelayTime;
	public AudioClip fire, UpgradeSound;
	private AudioSource AudioComponent;

    public bool playAudio = true;
    public GameObject TheTargetLook;

	private TowerMain TowerMainComponent;
	private Targeter TargeterComponent;
	private Enemy EnemyComponent;
	private TowerCoins TowerCoinsComponent;

	private MissileProjectile Projectile;
	private MissileProjectile Projectile2;

	private void Start()
	{
		TargeterComponent = GetComponent<Targeter> ();
		TowerCoinsComponent = GetComponent<TowerCoins> ();
		TowerMainComponent = GetComponent<TowerMain> ();

		// Both missiles are looked up once, so the Projectiles array must hold at least two
		// entries.
		Projectile  = Projectiles [0].GetComponent<MissileProjectile> ();
		Projectile2 = Projectiles [1].GetComponent<MissileProjectile> ();

		// The range indicator is scaled on x and z only, so its footprint matches TowerMain.range
		// while its height stays 1.
		Range.transform.localScale = new Vector3 (TowerMainComponent.range, 1, TowerMainComponent.range);
		AudioComponent = GetComponent<AudioSource> ();

        if(Projectiles[1])
        {
            // The second missile stays hidden until FireTower launches it.
            Projectiles[1].SetActive(false);
        }
	}

	private void Update()
	{
		// Counts seconds since the last shot and stops growing once it reaches 4, so any FireDelay
		// up to 4 can still be reached.
		if(FireDelayTime < 4)
        {
            FireDelayTime += Time.deltaTime;
        }

		if (active == true)
		{
			if (TargeterComponent.TheTarget)
			{
                // Aim uses the target's first child's first child, so enemy objects need that
                // hierarchy.
                TheTargetLook = TargeterComponent.TheTarget.gameObject.transform.GetChild(0).transform.GetChild(0).gameObject;

				Quaternion InitialRotation = TurretMesh.transform.rotation;
				// Using the tower's own height keeps the look direction level; pitch is set
				// separately below.
				TurretMesh.transform.LookAt (new Vector3 (TheTargetLook.transform.position.x, transform.position.y, TheTargetLook.transform.position.z));
				Projectiles [0].transform.LookAt (new Vector3 (TheTargetLook.transform.position.x, transform.position.y, TheTargetLook.transform.position.z));
				Projectiles [1].transform.LookAt (new Vector3 (TheTargetLook.transform.position.x, transform.position.y, TheTargetLook.transform.position.z));
				Quaternion NewRotation = TurretMesh.transform.rotation;

				// Blending from the previous rotation means that at 60 fps (t about 0.33) the
				// turret closes roughly a third of the gap each frame instead of snapping.
				TurretMesh.transform.rotation = Quaternion.Lerp (InitialRotation, NewRotation, 20 * Time.deltaTime);

				// Pitch is overwritten after the blend: 15 degrees up for air enemies, level
				// otherwise.
				if( TargeterComponent.TheTarget.GetComponent<Enemy>().air )
                {
					Vector3 rot = TurretMesh.transform.rotation.eulerAngles;
                    rot.x = -15;
                    TurretMesh.transform.rotation = Quaternion.Euler(rot);
                }
				else
                {
					Vector3 rot = TurretMesh.transform.rotation.eulerAngles;
					rot.x = 0;
					TurretMesh.transform.rotation = Quaternion.Euler(rot);
                }


                if(FireDelayTime >= FireDelay)
				{
					FireTower ();
                    // The timer restarts even when both missiles are still out and FireTower
                    // launched nothing.
                    FireDelayTime = 0;
				}

			}

			// Runs every active frame, with or without a target, so missiles that hit or lost
			// their target are recycled promptly.
			ResetTower ();
		}
	}

	private void FireTower()
	{
		// The first missile takes priority, and the second launches only while the first is in
		// flight, so at most two are out at once.
		if (Projectile.fired == false)
		{
            AudioComponent.PlayOneShot(fire);

            Projectile.transform.position = FirePoint.transform.position;
			Projectile.fired = true;

		}
		else if (Projectile.fired == true)
		{
			if (Projectile2.fired == false)
			{
                AudioComponent.PlayOneShot(fire);

                // Activation comes first because ResetTower hides this missile after each impact.
                Projectile2.gameObject.SetActive (true);
				Projectile2.transform.position = FirePoint.transform.position;
				Projectile2.fired = true;
			}
		}
	}

	private void ResetTower()
	{
		// Clearing target lets the missile lock onto the targeter's next enemy on its following
		// launch.
		if (Projectile.impact == true)
		{
			Projectile.transform.position = FirePoint.transform.position;
			Projectile.fired = false;
			Projectile.impact = false;
			Projectile.target = null;

		}

		if(Projectile2.impact == true)
		{
			Projectile2.gameObject.SetActive (false);
			Projectile2.transform.position = FirePoint.transform.position;
			Projectile2.fired = false;
			Projectile2.impact = false;
			Projectile2.target = null;
		}
	}
}
