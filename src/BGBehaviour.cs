using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Networking;
using System.IO;
using FyberPlugin;
using TMPro;
using UnityEngine.EventSystems;
using DG.Tweening;


public class BGBehaviour : MonoBehaviour
{
    [HideInInspector]
    public bool ambiancePlaying = false;

    public BGBehaviour()
    {
    }

    #region DEBUG

    /// <summary>
    /// debug l'objet en console
    /// </summary>
    /// <param name="s"></param>
    public void trace(params object[] s)
    {
        String m = String.Empty;
        for (int i = 0; i < s.Length; i++)
        {
            m += s[i];

            if (i != s.Length - 1)
            {
                m = m + " ";
            }
        }

        Debug.Log(m);
    }

    /// <summary>
    /// debug aussi en console apres les donnée de base
    /// </summary>
    /// <param name="s"></param>
    public void traceDebug(params object[] s)
    {
        String m = String.Empty;
        for (int i = 0; i < s.Length; i++)
        {
            m += s[i];

            if (i != s.Length - 1)
            {
                m = m + " ";
            }
        }
        Debug.Log(m);
        if (DebugConsole.instance)
        {
            DebugConsole.instance.addLine(m);
        }
    }

    #endregion



    #region FSM MANAGMENT

    /// <summary>
    /// tous les fsm recoivent un event
    /// </summary>
    /// <param name="eventName"></param>
    public void broadCastFSMEvent(string eventName)
    {
        PlayMakerFSM[] list = FindObjectsOfType<PlayMakerFSM>();
        foreach (PlayMakerFSM fsm in list)
        {
            fsm.Fsm.Event(eventName);
        }
    }
	#endregion

	/// <summary>
	/// Décale l'objet g du Vector3 en paramètre
	/// puis le ramène en douceur à sa position d'origine
	/// </summary>
	/// <param name="g"></param>
	/// <param name="v"></param>
	protected void moveObj(GameObject g, Vector3 v, float time = 0.5f, LeanTweenType type = LeanTweenType.easeOutQuad, float delay = 0f, System.Action callback = null)
	{
		Vector3 v2 = g.transform.localPosition;
        g.transform.localPosition = g.transform.localPosition + v;
		LeanTween.moveLocal(g.gameObject, v2, time).setDelay(delay).setEase(type).setOnComplete(()=>
		{
			if (callback != null)
				callback();
		});
	}

	#region SON
    public void sfx(string name, float volume = 1, bool loop = false)
    {
        SoundClip so = SoundClip.create(name, "sfx", volume, loop);
        so.transform.SetParent(transform);
    }

    public IEnumerator sfxDelayed(string name, float delay=1, float volume = 1, bool loop = false)
    {
        yield return new WaitForSeconds(delay);
        SoundClip so = SoundClip.create(name, "sfx", volume, loop);
        so.transform.SetParent(transform);
    }

	public void sfxWithDelay(string s, float delay = 0f, float volume = 1f, bool loop = false)
	{
		if(delay > 0f)
			StartCoroutine(sfx2AfterDelay(delay, s, volume, loop));
		else
			sfx(s, volume, loop);
	}
	
	private IEnumerator sfx2AfterDelay(float delayTime, string s, float volume = 1, bool loop = false)
    {
		yield return new WaitForSeconds(delayTime);
        sfx(s, volume, loop);
    }

    public void bad()
	{
        sfx("Commun_Plop_SFX");
    }

    public void good()
	{
        sfx("good");
    }

    public void ambiance(bool launch,string url= "", float volume =1f)
	{
        if (launch)
        {
            if (!ambiancePlaying)
            {
                ambiancePlaying = true;
                SoundClip.create(url,"ambiance", volume,true);
            }
        }
        else
        {
            ambiancePlaying = false;
            SoundClip.killGroup("ambiance", true);
        }
    }
    #endregion


    //permet de retrouver le movieclip directement depuis le prefab grace a son shema
    //tuttut ne pas toucher!!
    public GameObject findMovieClip(GameObject go)
    {
        return go.transform.Find(go.name + "_clip").gameObject;
    }


        //giver de merveille qui s'ouvre quand on clique
    public void pouf(Vector3 pos = default(Vector3),bool playSound=true)
    {
        Camera c = Camera.allCameras[0];
        if (pos == default(Vector3)) pos = c.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -c.transform.position.z-0.1f));

        GameObject instance = Instantiate(Resources.Load<GameObject>("Pouf"));
        if (!instance) return;
        instance.transform.position = pos;
        instance.transform.SetParent(transform);
        instance.GetComponent<ParticleSystem>().Play();
        StartCoroutine(delayedDeletePouf(instance));

        if (playSound) sfx("magie");
    }

    IEnumerator delayedDeletePouf(GameObject p)
    {
        yield return new WaitForSeconds(2f);
        if (p && p.transform.parent) Destroy(p);
    }
    public List<GameObject> PointIsOverUI(float x, float y, GameObject GOExclu = null)
	{
		List<GameObject> touchedRaycast = new List<GameObject>();
		PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
		pointerEventData.position = new Vector2((int)x, (int)y);
		
		List<RaycastResult> raycastResultList = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerEventData, raycastResultList);

		foreach (RaycastResult rr in raycastResultList)
		{
			if (rr.gameObject != GOExclu)				
				touchedRaycast.Add(rr.gameObject);
		}

		return touchedRaycast;
	}

    public void setAlpha(GameObject go,float valeur)
    {
        if(go.GetComponent<Image>()!=null)
        {
            Color c = go.GetComponent<Image>().color;
            c.a = valeur;
            go.GetComponent<Image>().color = c;
        }
        else
        {
            trace("impossible de changer l'alpha de "+ go.name);
        }
        

    }

	public bool isOverlape(GameObject dragable, GameObject zone)
	{
		Camera c = Camera.allCameras[0];

		Vector3 mousePos = c.WorldToScreenPoint(dragable.transform.position);
		List<GameObject> l = PointIsOverUI(mousePos.x, mousePos.y, dragable);
		if (l.Count > 0)
		{
			for (int i = 0; i < l.Count; i++)
			{
				if (zone == l[i])
					return true;
			}
		}

		return false;
	}
    #region random

    //return un int entre 1 et n
    //Output = [1,n]
    public int intEntre1et(int n)
    {
        return UnityEngine.Random.Range(1, n + 1);
    }
    #endregion

    #region toString

    public string listStringToString(List<string> list)
    {
		string s = string.Empty;
        foreach (string entree in list)
        {
            s += entree + " ";
        }
        return s;
    }

    public string listIntToString(List<int> list)
    {
		string s = string.Empty;
        foreach (int entree in list)
        {
            s += entree + " ";
        }
        return s;
    }
    #endregion


	#region SCREENSHOT
	protected Rect getCameraRectInPlan(GameObject g)
	{
		Vector2 v1 = screenPointToLocal(new Vector2(0, 0), g);
		Vector2 v2 = screenPointToLocal(new Vector2(Camera.main.pixelWidth, Camera.main.pixelHeight), g);

		return new Rect(v1.x, v1.y, v2.x - v1.x, v2.y - v1.y); 
	}

	protected Vector2 screenPointToLocal(Vector2 v, GameObject g)
	{
		Vector2 localCursor;
		RectTransformUtility.ScreenPointToLocalPointInRectangle (g.GetComponent<RectTransform>(), v, Camera.main, out localCursor);
		return localCursor;
	}


	protected void _shareScreen(string title="", string msg="", Rect rect = new Rect() )
	{
		StartCoroutine(ShareScreenShot(title, msg, rect));
	}

	private IEnumerator ShareScreenShot(string title="", string msg="", Rect rect = new Rect() )
	{
		string path = Path.Combine(Application.persistentDataPath, "screenshot.png");

		File.Delete(path);
		while (File.Exists(path)) yield return null;


		yield return new WaitForEndOfFrame();
		captureScreenshot(path, rect);



		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		#if UNITY_ANDROID


		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		path = Path.Combine(Application.persistentDataPath, "screenshot.png");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + path);


		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), title);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), msg);
		intentObject.Call<AndroidJavaObject>("setType", "image/*");

		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObject);



		#endif
		Debug.Log("fin screenshot");

	}

	private void captureScreenshot(string path, Rect rect = new Rect())
	{
		Debug.Log("capture " + path);

		

		int w, h;
		if (rect == new Rect())
		{
			w = (int)(Screen.width * 0.9f);
			h = (int)(w * 1.15f);
			rect = new Rect((int)(Screen.width * 0.05f) - 1, (int)(Screen.height * 0.5f + w * 0.65f) - h, w, h);
		}

		Texture2D t = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
		t.ReadPixels(rect, 0, 0);
		t.Apply();

		byte[] b = t.EncodeToPNG();
		Destroy(t);
		File.WriteAllBytes(path, b);
	}

	#endregion
  
}
