/*
 * Slows ground enemies that enter the trigger by the FreezeDamage factor of the Freezer on the
 * linked build. It adds the Freezer's duration to the enemy's running FrozenTime and shows the ice
 * box. The enemy's own freeze and unfreeze routines then handle the timing.
 */
using UnityEngine;
using Vectrosity;

public class FreezerProjectile : MonoBehaviour {
    public GameObject build;

    private Freezer FreezerComponent;

    private float OriginalSpeed;
    private Vector3 EnemyIceSize;

    void Start()
    {
        FreezerComponent = build.GetComponent<Freezer>();

    }

  
   
    void OnTriggerEnter(Collider collision)
    {
        // Enemies whose speed is already below 0.5 are ignored, which limits how far repeated hits
        // can multiply the speed down.
        if(collision.gameObject.tag == "enemy" && !(collision.GetComponent<Enemy>().air) && collision.gameObject.GetComponent<Enemy>().speed >= 0.5f)
        {
            collision.gameObject.GetComponent<Enemy>().isFrozen = true;

            collision.gameObject.GetComponent<Enemy>().StopUnfreezeEnemy();

            collision.gameObject.GetComponent<Enemy>().FrozenTime = (collision.gameObject.GetComponent<Enemy>().FrozenTime + FreezerComponent.FrozenTime);

            OriginalSpeed = collision.gameObject.GetComponent<Enemy>().OriginalSpeed;

            collision.gameObject.GetComponent<Enemy>().speed *= FreezerComponent.FreezeDamage;

            collision.gameObject.GetComponent<Enemy>().IceBox.SetActive(true);


            StartCoroutine(collision.gameObject.GetComponent<Enemy>().freezeEnemy(collision.gameObject, OriginalSpeed));

            collision.gameObject.GetComponent<Enemy>().UnfreezeEnemy();
        }

      

    }
}
