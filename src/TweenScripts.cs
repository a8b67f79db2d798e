/*
 * Small gameplay behaviours: a timed self-destroy, bonus pickups that hide themselves and
 * broadcast a GameEvents notification through NotificationCenter when triggered, a trampoline that
 * follows Finn horizontally until the PlayMaker game manager reaches CRASHED, a cloud drag that
 * bends the shared FinnGame speed vertically, the slingshot drag-and-launch control, and an energy
 * bar wrapper. Each pickup's OnSpawn undoes what its OnTriggered does, so the same object can be
 * shown and hidden repeatedly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AnimFrame : MonoBehaviour
{
    public float frameRepeat = 1;
}
/// <summary>
/// Destroys its own GameObject delay seconds after Start; with the default 0.5 the object lives
/// half a second.
/// </summary>
public class AutoDestroy : MonoBehaviour
{
    public float delay = 0.5f;

    // Use this for initialization
    void Start()
    {
        // Invoke finds the method by its name string, so renaming destroyMe without updating this
        // string stops the destruction.
        Invoke("destroyMe", delay);
    }

    void destroyMe()
    {
        Destroy(gameObject);
    }
}
public class BonusCloud : MonoBehaviour
{

    public void OnSpawn()
    {
        setChildrenActive(true);
        GetComponent<Collider2D>().enabled = true;
    }

    public void OnTriggered()
    {
        // The collider goes off first so the hidden pickup cannot trigger again; the notification
        // carries this component as sender.
        GetComponent<Collider2D>().enabled = false;
        setChildrenActive(false);
        NotificationCenter.DefaultCenter.PostNotification(this, GameEvents.CLOUD_TRANSFORM);
    }

    /// <summary>
    /// Only direct children are toggled; the root object stays active, so this script and its
    /// collider keep existing.
    /// </summary>
    void setChildrenActive(bool b)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(b);
        }
    }
}
public class BonusPlane : MonoBehaviour
{

    public void OnSpawn()
    {
        setChildrenActive(true);
        GetComponent<Collider2D>().enabled = true;
    }

    public void OnTriggered()
    {
        // Same sequence as BonusCloud, but the posted event is PLANE_TRANSFORM.
        GetComponent<Collider2D>().enabled = false;
        setChildrenActive(false);
        NotificationCenter.DefaultCenter.PostNotification(this, GameEvents.PLANE_TRANSFORM);
    }

    void setChildrenActive(bool b)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(b);
        }
    }
}
public class BonusSandwich : MonoBehaviour
{
    
    public void OnSpawn()
    {
        // Child 0's Image is toggled in addition to activating the children, so the object needs
        // at least one child carrying an Image or this throws.
        transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().enabled = true;
        GetComponent<Collider2D>().enabled = true;
        setChildrenActive(true);
    }

    public void OnTriggered()
    {
        GetComponent<Collider2D>().enabled = false;
        transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().enabled = false;
        setChildrenActive(false);
        NotificationCenter.DefaultCenter.PostNotification(this, GameEvents.EAT_SANDWICH);
    }

    void setChildrenActive(bool b)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(b);
        }
    }
}
public class BonusTrampoline : MonoBehaviour
{

    Transform finn;
    float lifeTime;
    float spawnTime;
    public bool activeIA;
    HutongGames.PlayMaker.Fsm gameManager;
    float maxSpeed;

    // Use this for initialization
    public void OnSpawn(Transform _finn, HutongGames.PlayMaker.Fsm _gameManager, float _maxSpeed)
    {
        // Supplies the followed transform and the FSM that Update queries, and arms activeIA;
        // until this runs, Update returns early.
        finn = _finn;
        gameManager = _gameManager;
        // With lifeTime at 1000000 seconds, the timeout in Update only fires after that much time
        // since spawn.
        lifeTime = 1000000;
        maxSpeed = _maxSpeed;
        activeIA = true;
        spawnTime = Time.time;
        GetComponent<Collider2D>().enabled = true;
    }

    // Update is called once per frame
    public void Update()
    {
        if (!activeIA)
        {
            return;
        }
        // Expiry clears activeIA, but this frame still runs the CRASHED check and the follow step;
        // the next frame returns early.
        if (Time.time - spawnTime > lifeTime)
        {
            activeIA = false;
        }
        // Once the FSM is in CRASHED the trampoline stops following until OnSpawn is called again.
        if (gameManager.ActiveStateName == "CRASHED")
        {
            activeIA = false;
            return;
        }
        if (finn)
        {

            // Moves 75% of the remaining x gap each frame, in local coordinates: at x 0 with Finn
            // at 100 it goes to 75, then 93.75. The step is per frame, not scaled by time.
            transform.localPosition = new Vector3(transform.localPosition.x + (finn.transform.localPosition.x - transform.localPosition.x) * 0.75f, transform.localPosition.y, transform.localPosition.z);
        }



    }

    public void OnTriggered()
    {
        
        // The collider is off for one second after a hit so the same contact cannot retrigger;
        // enableCollider restores it.
        GetComponent<Collider2D>().enabled = false;
        Invoke("enableCollider", 1);
        NotificationCenter.DefaultCenter.PostNotification(this, GameEvents.HIT_TRAMPOLINE);
    }

    void enableCollider()
    {
        GetComponent<Collider2D>().enabled = true;
    }
}
/// <summary>
/// While a pointer is held on the cloud, vertical drag distance is added to the y of FinnGame's
/// currentSpeed; release or disable restores the value captured on enable.
/// </summary>
public class DragCloudScript : BGBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    Transform target;

    Vector3 startDragPos;
    bool dragging;
    Vector2 dragPoint;

    HutongGames.PlayMaker.FsmVector2 currentSpeed;
    Vector2 startCurrentSpeed;

    // Use this for initialization
    void Start()
    {
        dragging = false;
    }


    void OnEnable()
    {
        dragging = false;
        // The FsmVector2 object itself is kept, so writes in updatePosition go to that shared
        // variable; startCurrentSpeed is the baseline restored on release.
        currentSpeed = FindObjectOfType<FinnGame>().currentSpeed;
        startCurrentSpeed = currentSpeed.Value;
    }

    private void OnDisable()
    {
        dragging = false;
        resetSpeed();
    }

    public void OnDrag(PointerEventData eventData)
    {
        // OnDrag only records the canvas-local point; Update applies it each frame.
        if (dragging)
        {
            Vector3 pos = eventData.position;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponentInParent<Canvas>().GetComponent<RectTransform>(), pos, Camera.main, out dragPoint);
        }
    }

    private void Update()
    {
        if (dragging)
        {
            updatePosition(dragPoint);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector3 pos = eventData.position;

        Vector2 dpos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponentInParent<Canvas>().GetComponent<RectTransform>(), pos, Camera.main, out dpos);
        startDragPos = dpos;
        dragPoint = dpos;
        dragging = true;
    }

    void updatePosition(Vector2 mp)
    {
        // The offset from the press point, in canvas units, is divided by 10 and clamped to ±30:
        // dragging up 150 adds 15, dragging down 500 gives -50, clamped to -30. The x speed keeps
        // its current value.
        float y = mp.y - startDragPos.y;
        currentSpeed.Value = new Vector2(currentSpeed.Value.x,startCurrentSpeed.y + Mathf.Clamp(y/10,-30,30));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        
        resetSpeed();

    }

    void resetSpeed()
    {
        dragging = false;
        // Restores the whole vector captured in OnEnable, including x.
        currentSpeed.Value = startCurrentSpeed;
    }
}
/// <summary>
/// Dragging moves targetSling within range of its rest position, bends the frame, stretches the two
/// band links and tells the PlayMaker game manager when tension is at maximum; release sends
/// STRING_RELEASED.
/// </summary>
public class DragSlingshot : BGBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    private float range = 200f;

    [HideInInspector]
    public Vector3 startPos;
    [HideInInspector]
    public Vector2 startDragPos;
    public Vector3 startDragTargetPos;

    private Transform center,link1,link2,pos1,pos2,t1,t2,finn,jake;
    private PlayMakerFSM gameManager;

    public GameObject targetSling;

    // Use this for initialization
    void Start()
    {
        // The rest position is read once here and every clamp and return tween measures from it;
        // the other transforms are found by child name, so those names must match the prefab.
        startPos = targetSling.transform.localPosition;
        center = targetSling.transform.parent.Find("center");
        link1 = targetSling.transform.parent.Find("link1");
        link2 = targetSling.transform.parent.Find("link2");
        pos1 = targetSling.transform.Find("p1");
        pos2 = targetSling.transform.Find("p2");
        t1 = targetSling.transform.parent.Find("t1");
        t2 = targetSling.transform.parent.Find("t2");
        finn = targetSling.transform.Find("finn");
        jake = finn.transform.Find("jake");
        gameManager = GameObject.Find("GameManager").GetComponent<PlayMakerFSM>();
        updateRotation();
    }
    void Update()
    {

    }
    public void OnDrag(PointerEventData eventData)
    {
        Vector3 pos = eventData.position;
        Vector2 dpos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponentInParent<Canvas>().GetComponent<RectTransform>(), pos, Camera.main, out dpos);
        updatePosition(dpos);


    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Stops any return tween still moving the sling so it does not fight the drag.
        LeanTween.cancel(targetSling);

        Vector3 pos = eventData.position;
        Vector2 dpos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponentInParent<Canvas>().GetComponent<RectTransform>(), pos, Camera.main, out dpos);
        // Stores the grab offset between pointer and sling; updatePosition subtracts it, so the
        // sling does not jump to the pointer.
        startDragPos = dpos - (Vector2)targetSling.transform.localPosition;
        NotificationCenter.DefaultCenter.PostNotification(this, "hideTutoLaunch");

    }
    void updatePosition(Vector2 mp)
    {
        float x = mp.x - startDragPos.x;
        float y = mp.y - startDragPos.y;

        Vector2 delta = new Vector2(x - startPos.x, y - startPos.y);
        // Limits the pull to range around the rest position: a delta of (300, 400) has length 500
        // and is scaled to (120, 160).
        if (delta.magnitude > range)
        {
            delta = delta.normalized * range;
            x = startPos.x + delta.x;
            y = startPos.y + delta.y;
        }
        // These measures read the sling position from before this drag event, since the new
        // position is assigned below.
        bool isFullyPulled = (targetSling.transform.localPosition - startPos).magnitude > range - 20;
        FinnGame.stringLength = (targetSling.transform.localPosition - startPos).magnitude;
        // Bends the frame proportionally up to 15 degrees: a 100-unit pull gives 7.5 degrees, 200
        // or more gives 15.
        targetSling.transform.parent.localRotation = Quaternion.Euler(0, 0, Mathf.Clamp(15 * FinnGame.stringLength / range, 0, 15));

        // Vector2.Angle is unsigned, so ang is below 90 only when delta.x is negative, a pull to
        // the left of rest; a pull exactly along the x axis gives 0 and is rejected.
        float ang = Vector2.Angle(new Vector2(-delta.x, delta.y), new Vector2(1, 0));
        bool isPulledBack = ang > 0 && ang < 90;
        // Maximum tension needs the pull within 20 of range, leftward, and less than 100 above
        // rest.
        bool isNotTooHigh = y - startPos.y < 100;
        gameManager.Fsm.Variables.FindFsmBool("isStringTensionMax").Value = isFullyPulled && isPulledBack && isNotTooHigh;

        targetSling.transform.localPosition = new Vector3(x, y, 0);
        updateRotation();

    }

    void updateRotation()
    {
        // Aims the sling's x axis at center, pins each band's start to p1 or p2, points it at t1
        // or t2 and sets its width to that local distance; it must rerun after any sling move, so
        // the tweens call it on every update.
        targetSling.transform.right = (center.position - targetSling.transform.position).normalized;
        link1.transform.position = pos1.position;
        link2.transform.position = pos2.position;
        link1.right = t1.position - link1.position;
        link2.right = t2.position - link2.position;
        link1.GetComponent<RectTransform>().sizeDelta = new Vector2((t1.localPosition - link1.localPosition).magnitude, link1.GetComponent<RectTransform>().sizeDelta.y);
        link2.GetComponent<RectTransform>().sizeDelta = new Vector2((t2.localPosition - link2.localPosition).magnitude, link2.GetComponent<RectTransform>().sizeDelta.y);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        gameManager.Fsm.Event("STRING_RELEASED");
    }

    public Vector2 launchFinn()
    {
        unBendSlingShot();
        // The quick 0.1-second snap back ends by sending slingAnimComplete to the game manager.
        LeanTween.moveLocal(targetSling.gameObject, startPos, 0.1f).setOnUpdate((float value) =>
        {
            updateRotation();
        })
        .setOnComplete(() => {
            gameManager.Fsm.Event("slingAnimComplete");
        });

        // The direction is read now, before the tween has moved the sling, so it reflects the
        // pulled pose aimed at center.
        Vector2 dir = targetSling.transform.right.normalized;
        return dir;
    }

    public void moveBackJake()
    {
    }

    private void unBendSlingShot()
    {
        LeanTween.rotateLocal(targetSling.transform.parent.gameObject, new Vector3(0, 0, 0), 0.7f).setEaseOutElastic();
    }

    public void failedLaunch()
    {
        unBendSlingShot();
        NotificationCenter.DefaultCenter.PostNotification(this, "showTutoLaunch");
        // A slower elastic return with no completion event, after the launch tutorial is shown
        // again.
        LeanTween.moveLocal(targetSling.gameObject, startPos, 0.7f).setOnUpdate((float value) =>
        {
            updateRotation();
        })
        .setEaseOutElastic();
    }
}
public class FinnEnergyBar : MonoBehaviour
{

    GameObject bar;

    // Use this for initialization
    void Start()
    {
        // updateEnergy and setTotalEnergy use bar, so they need Start to have run first.
        bar = transform.Find("Bar").gameObject;
    }

    private void FixedUpdate()
    {
        // Disabling and re-enabling the LayoutGroup each physics step marks its layout dirty, so
        // the bar is laid out again.
        GetComponent<UnityEngine.UI.LayoutGroup>().enabled = false;
        GetComponent<UnityEngine.UI.LayoutGroup>().enabled = true;
    }

    public void updateEnergy(int num)
    {
        bar.GetComponent<EnergyBar>().valueCurrent = num;
    }

    public void setTotalEnergy(int num)
    {
        // The maximum and the number of repeated segments get the same count, so a total of 5
        // shows five segments.
        bar.GetComponent<EnergyBar>().valueMax = num;
        bar.GetComponent<EnergyBarToolkit.RepeatedRendererUGUI>().repeatCount = num;
        UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());
    }
}
