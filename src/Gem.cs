/*
 * Collects dropped gems on click. Every Update, a left click casts a ray from the main camera. If
 * the ray hits an object tagged Gem, a pop sound and the shared collect particle play at that gem.
 * The ES2 gem count is loaded, increased by one and saved, and the on-screen total is refreshed.
 * The gem then shrinks away and is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Gem : MonoBehaviour {

    public GameObject Sounds;


    private Sounds SoundsComponent;

   

	
	void Start () {
        SoundsComponent = Sounds.GetComponent<Sounds>();
    }

    
    void Update () {
	
	if(Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();

            if (Physics.Raycast(ray, out hit) && hit.transform.tag == "Gem")
                {
                // Every Gem instance runs this check on a click, and the first one to handle the
                // hit removes the tag, so the others and any later clicks during the shrink find
                // no Gem to count again.
                hit.transform.tag = "Untagged";
                SoundsComponent.GetComponent<AudioSource>().PlayOneShot(SoundsComponent.BubblePop);
                GameObject GemCollectParticle = GameObject.FindWithTag("GemCollectParticle");
                GemCollectParticle.transform.GetChild(0).gameObject.SetActive(false);
                GemCollectParticle.transform.GetChild(0).gameObject.SetActive(true);

                GemCollectParticle.transform.position = hit.transform.position;

                int Gems = ES2.Load<int>("gemsdata.es?encrypt=true&password=SAVE_PASSWORD");
                ES2.Save(Gems + 1, "gemsdata.es?encrypt=true&password=SAVE_PASSWORD");

                UpdateGems();

                // The coroutine runs on the clicked gem's own component and scales it from 1 to 0
                // over 0.5 s; Mathf.Lerp clamps t, so x reaches exactly 0 and the loop ends.
                hit.transform.GetComponent<Gem>().StartCoroutine(HideGem(hit.transform.gameObject));
            }
        }
	
	}

    public void UpdateGems()
    {
        GameObject TotalGems = GameObject.FindWithTag("TotalGems");
        TotalGems.GetComponent<Text>().text = ES2.Load<int>("gemsdata.es?encrypt=true&password=SAVE_PASSWORD").ToString();
    }

    IEnumerator HideGem(GameObject Gem)
    {

        float speed = .5f;
        float t = 0;


        while (Gem.transform.localScale.x != 0)
        {

            Gem.transform.localScale = new Vector3(Mathf.Lerp(1f, .0f, t / speed), Mathf.Lerp(1f, 0f, t / speed), Mathf.Lerp(1f, 0f, t / speed));

            t += Time.deltaTime;
            yield return null;

        }

        Destroy(Gem);
    }

}
