/*
 * Animates a UI element's scale and CanvasGroup alpha with per-frame coroutines. The public
 * methods start one of several effects: a zoom-in from 3x, a delayed zoom-in, a zoom-out to 3x
 * that deactivates the object, or a slight shrink and grow for build panels. Mathf.Lerp clamps its
 * fraction, so each loop's exit value is reached exactly once t reaches speed. The object needs
 * both a CanvasGroup and a RectTransform.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIAnimations : MonoBehaviour {
    public void ZoomIn(){
        StartCoroutine (ZoomInCoroutine ());
    }
    public void ZoomInBuild(){
        StartCoroutine (BuildUIAnimationIN ());
    }
    public void ZoomInSlow(){
        StartCoroutine (ZoomInSlowCoroutine ());
    }
    public void ZoomOut(){
        StartCoroutine (ZoomOutCoroutine ());
    }
    /// <summary>
    /// Runs the same zoom-out as ZoomOut, so the object ends inactive.
    /// </summary>
    public void StartPreloader(){
        StartCoroutine (ZoomOutCoroutine ());
    }
    IEnumerator ZoomInCoroutine(){
        GetComponent<CanvasGroup> ().alpha = 0f;
        // t grows by scaled deltaTime, so scaling the limit by timeScale keeps about 0.2 real
        // seconds: at timeScale 2, speed is 0.4 and each frame adds twice as much.
        float speed = 0.2f * Time.timeScale;
        float t = 0f;
        while (GetComponent<CanvasGroup> ().alpha != 1f) {
            GetComponent<RectTransform> ().localScale = new Vector3 (Mathf.Lerp (3f, 1f, t / speed), Mathf.Lerp (3f, 1f, t / speed), Mathf.Lerp (3f, 1f, t / speed));
            GetComponent<CanvasGroup> ().alpha = Mathf.Lerp(0f,1f,t/speed);
            t += Time.deltaTime;
            yield return null;
        }

        yield break;
    }
    IEnumerator ZoomInSlowCoroutine(){
        GetComponent<CanvasGroup> ().alpha = 0f;
        // Alpha is zeroed first so the element stays hidden during this scaled-time wait.
        yield return new WaitForSeconds(0.4f);
        float speed = 0.2f * Time.timeScale;
        float t = 0f;
        GetComponent<RectTransform> ().localScale = new Vector3 (3f, 3f, 3f);
        // The clamped lerp lands on exactly (1,1,1), which ends the loop.
        while (GetComponent<RectTransform> ().localScale != new Vector3(1f,1f,1f)) {
            GetComponent<RectTransform> ().localScale = new Vector3 (Mathf.Lerp (3f, 1f, t / speed), Mathf.Lerp (3f, 1f, t / speed), Mathf.Lerp (3f, 1f, t / speed));
            GetComponent<CanvasGroup> ().alpha = Mathf.Lerp(0f,1f,t/speed);
            t += Time.deltaTime;
            yield return null;
        }

        yield break;
    }
    IEnumerator ZoomOutCoroutine(){
        float speed = 0.2f * Time.timeScale;
        float t = 0f;
        GetComponent<CanvasGroup> ().alpha = 1f;
        while (GetComponent<CanvasGroup> ().alpha != 0f) {
            GetComponent<RectTransform> ().localScale = new Vector3 (Mathf.Lerp (1f, 3f, t / speed), Mathf.Lerp (1f, 3f, t / speed), Mathf.Lerp (1f, 3f, t / speed));
            GetComponent<CanvasGroup> ().alpha = Mathf.Lerp(1f,0f,t/speed);
            t += Time.deltaTime;
            yield return null;
        }

        // Deactivation comes only after alpha reaches 0, so a later zoom-in needs the object
        // activated first, as UIScript does before calling ZoomIn.
        gameObject.SetActive (false);
        yield break;
    }
    public IEnumerator BuildUIAnimationIN(){
        GetComponent<CanvasGroup> ().alpha = 0f;
        float speed = 0.2f * Time.timeScale;
        float t = 0f;
        while (GetComponent<CanvasGroup> ().alpha != 1f) {
            // Scales down from 1 to 0.83 while fading in, rather than from 3.
            GetComponent<RectTransform> ().localScale = new Vector3 (Mathf.Lerp (1f, 0.83f, t / speed), Mathf.Lerp (1f, 0.83f, t / speed), Mathf.Lerp (1f, 0.83f, t / speed));
            GetComponent<CanvasGroup> ().alpha = Mathf.Lerp(0f,1f,t/speed);
            t += Time.deltaTime;
            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// No wrapper here starts this; callers must pass it to StartCoroutine.
    /// </summary>
    public IEnumerator BuildUIAnimationOUT(){
        float speed = 0.2f * Time.timeScale;
        float t = 0f;
        GetComponent<CanvasGroup> ().alpha = 1f;
        while (GetComponent<CanvasGroup> ().alpha != 0f) {
            // z stays at 1 throughout; only x and y grow back from 0.83.
            GetComponent<RectTransform> ().localScale = new Vector3 (Mathf.Lerp (0.83f, 1f, t / speed), Mathf.Lerp (0.83f, 1f, t / speed), Mathf.Lerp (1f, 1f, t/speed));
            GetComponent<CanvasGroup> ().alpha = Mathf.Lerp(1f,0f,t/speed);
            t += Time.deltaTime;
            yield return null;

        }
        // Hides the parent, so the whole panel holding this element closes.
        transform.parent.gameObject.SetActive (false);
        yield break;
    }
    public IEnumerator TextAnimation(){
        // Lasts about 5 real seconds at any timeScale, for the same reason as the 0.2 limit above.
        float speed = 5f * Time.timeScale;
        float t = 0f;
        // Runs 0.1 scaled seconds past speed, holding the final scale of 1.
        while (speed + 0.1f > t) {
            transform.localScale = new Vector3(Mathf.Lerp(0f,1f,t/speed),Mathf.Lerp(0f,1f,t/speed),Mathf.Lerp(0f,1f,t/speed));
            t += Time.deltaTime;
            yield return null;
        }

        yield break;
    }

}
