/*
 * Plays an enemy's hit reaction. A trigger posts FOE_COLLISION, and a caller then passes a speed
 * and an effect prefab to collision. The enemy then scales up, spawns a "bam" child, hides its
 * other children and slides with decaying speed. OnSpawn undoes all of this for reuse.
 */
using UnityEngine;
using System.Collections;

public class FoeScript : MonoBehaviour {

    private GameObject bamPrefab;    
    private GameObject bamObj;
    private Vector3 speed;
    private bool collided;
	public void OnSpawn()
    {
        collided = false;
        if (bamObj)
            Destroy(bamObj);
        setVisible(true);
        transform.localScale = new Vector3(1, 1, 1);
        if (GetComponent<Collider2D>())
            GetComponent<Collider2D>().enabled = true;
    }
    public void OnTriggered()
    {
        // Stays off until OnSpawn, so one contact posts only a single notification.
        GetComponent<Collider2D>().enabled = false;
        NotificationCenter.DefaultCenter.PostNotification(this, GameEvents.FOE_COLLISION, new Hashtable { { "enemy", this } });
    }
    public void collision(Vector3 _speed, GameObject _bamPrefab)
    {
        speed = _speed;
        collided = true;
        bamPrefab = _bamPrefab;
        LeanTween.scale(gameObject, new Vector3(1.3f, 1.3f, 1.3f), 0.4f);
        Invoke("bam", 0.1f);
    }
    void Awake()
    {
        collided = false;
    }
    void bam()
    {
        bamObj = Instantiate(bamPrefab, this.transform);
        bamObj.name = "bam";
        bamObj.transform.localPosition = Vector3.zero;
        Invoke("hideMe", 0.2f);
    }
    void hideMe()
    {
        setVisible(false);
    }
    void showMe()
    {
        setVisible(true);
    }
    void setVisible(bool v)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Children named "bam" stay active, so the effect remains visible while the enemy's
            // graphics hide.
            if(transform.GetChild(i).name != "bam")
                transform.GetChild(i).gameObject.SetActive(v);            
        }
    }
	// Update is called once per frame
	void Update () {
	    if(collided)
        {
            transform.localPosition += speed;
            // Speed drops 2% each frame; a magnitude of 10 falls below 1 after 114 frames, which
            // ends the slide.
            speed *= 0.98f;
            if(speed.magnitude < 1)
                collided = false;
        }
	}
}
