// Stands in for the NotificationCenter messaging script. A plain stand-in written for this project from
// its callers: observers registered per name receive posts through SendMessage.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Notification
{
    public Component sender;
    public string name;
    public Hashtable data;

    public Notification(Component aSender, string aName, Hashtable aData)
    {
        sender = aSender; name = aName; data = aData;
    }
}

public class NotificationCenter
{
    public static NotificationCenter DefaultCenter { get; } = new NotificationCenter();

    private readonly Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

    public void AddObserver(Component observer, string name)
    {
        if (!observers.TryGetValue(name, out List<Component> list))
            observers[name] = list = new List<Component>();
        if (!list.Contains(observer)) list.Add(observer);
    }

    public void PostNotification(Component aSender, string aName) => PostNotification(aSender, aName, null);

    public void PostNotification(Component aSender, string aName, Hashtable aData)
    {
        if (!observers.TryGetValue(aName, out List<Component> list)) return;
        Notification notification = new Notification(aSender, aName, aData);
        foreach (Component observer in list.ToArray())
        {
            if (observer == null) { list.RemoveAll(o => ReferenceEquals(o, observer)); continue; }
            observer.SendMessage(aName, notification, SendMessageOptions.DontRequireReceiver);
        }
    }
}
