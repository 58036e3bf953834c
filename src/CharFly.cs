/*
 * A tappable flier that builds a random route from its spawn point on Start, flies it with iTween
 * and destroys itself when the tween ends or a click hits its collider. CreatPathMove must run
 * before Fly, because Fly reads listPos.
 */
using UnityEngine;

public class CharFly : MonoBehaviour {
    public int type = -1;
    public bool isUp;
    Vector3[] listPos;
    private Vector3 orgPos;

    // Start is called before the first frame update
    void Start () {
        if (type == 2 && Random.value > 0.5f) {
            transform.GetComponent<Animator> ().SetTrigger ("Ver2_1");
        }
        orgPos = transform.position;
        // Spawns at x = 10 are turned 180 degrees about Y so they face the other way.
        if (orgPos.x == 10) {
            transform.rotation = Quaternion.Euler (new Vector3 (0, 180, 0));
        }
        CreatPathMove ();
        Fly ();
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetMouseButtonDown (0)) {
            FindCharFly ();
        }
    }

    void Fly () {
        AudioManager.Instance.Shot ("S_butterfly");
        float rand = Random.value;
        if (rand < 0.33f) {
            // About one third of the time it follows the six-point route from CreatPathMove for 3
            // s; iTween then calls OnCompleteFly by name on this object.
            iTween.MoveTo (gameObject, iTween.Hash ("path", listPos, "time", 3f,
                "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteFly", "oncompletetarget", gameObject));
        } else if (rand < 0.66f) {
            // Otherwise it moves straight to the spawn point mirrored through the origin, e.g.
            // (10, 2) to (-10, -2), with z set to 0.
            iTween.MoveTo (gameObject, iTween.Hash ("position", new Vector3 (orgPos.x * -1, orgPos.y * -1), "time", 2.5f,
                "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteFly", "oncompletetarget", gameObject));
        } else {
            iTween.MoveTo (gameObject, iTween.Hash ("position", new Vector3 (orgPos.x * -1, orgPos.y * -1), "time", 2.5f,
                "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteFly", "oncompletetarget", gameObject));
        }
    }

    void OnCompleteFly () {
        Destroy (gameObject);
    }

    void CreatPathMove () {
        Vector3 posRand = new Vector3 (Random.Range (-4f, 4f), orgPos.y);
        // Example: posRand (1, 0) with isUp gives (-1,0), (2.5,3.5), (1,5), (-0.5,3.5), (3,0),
        // then (10,0); without isUp the middle points go below y instead.
        if (isUp) {
            listPos = new Vector3[] {
                new Vector3 (posRand.x - 2, posRand.y),
                new Vector3 (posRand.x + 1.5f, posRand.y +3.5f),
                new Vector3 (posRand.x , posRand.y + 5f),
                new Vector3 (posRand.x - 1.5f , posRand.y + 3.5f),
                new Vector3 (posRand.x +2, posRand.y),
                new Vector3 (10, orgPos.y),
            };
        } else {
            listPos = new Vector3[] {
                new Vector3 (posRand.x - 2, posRand.y),
                new Vector3 (posRand.x + 1.5f, posRand.y -3.5f),
                new Vector3 (posRand.x , posRand.y - 5f),
                new Vector3 (posRand.x - 1.5f , posRand.y - 3.5f),
                new Vector3 (posRand.x +2, posRand.y),
                new Vector3 (10, orgPos.y),
            };
        }
    }

    /// <summary>
    /// Every CharFly runs this on each click; only the flier whose own collider is hit scores and
    /// is removed.
    /// </summary>
    private void FindCharFly () {
        Vector3 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
        mousePos.z = transform.position.z;
        int layerMask = 1 << LayerMask.NameToLayer (Constants.LAYER_CHAR_FLY);

        // Uses a 0.1-unit circle around the click, limited to the CharFly layer; several fliers
        // may be hit at once, and each one removes itself.
        Collider2D[] cols = Physics2D.OverlapCircleAll (mousePos, 0.1f, layerMask);
        if (System.Array.IndexOf (cols, GetComponent<Collider2D> ()) >= 0) {
            AudioManager.Instance.Shot ("S_score");
            // Type 2 reports 2 to the effect manager, and any other type reports 1.
            if (type == 2) {
                GamePlayEffectManager.Instance.OnTapCharFly (transform.position, 2);
            } else {
                GamePlayEffectManager.Instance.OnTapCharFly (transform.position, 1);
            }
            OnCompleteFly ();
        }
    }
}
