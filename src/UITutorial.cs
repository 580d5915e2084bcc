/*
 * Singleton that keeps tutorial pages as children of a window and shows them one at a time. At
 * awake every child except the window background is deactivated, registered under its GameObject
 * name and moved under standBy, and the window is closed. OpenByName parks the previous page under
 * standBy again, moves the named page into the window and opens the window centred.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITutorial : SingletonBase<UITutorial>
{
    public Window window;

    public Transform standBy;

    public GameObject currentTutorial;

    Dictionary<string, GameObject> tutorialTable = new Dictionary<string, GameObject>();

    protected override void OnAwake()
    {
        base.OnAwake();

        Transform cachedTransform = window.CachedTransform;
        GameObject backgroundGameObject = window.background.gameObject;

        for (int i = 0; i < cachedTransform.childCount; i++)
        {
            GameObject childGameObject = cachedTransform.GetChild(i).gameObject;

            if (childGameObject == backgroundGameObject)
                continue;

            childGameObject.SetActive(false);

            // Dictionary.Add throws on a repeated key, so page names under the window must be
            // unique.
            tutorialTable.Add(childGameObject.name, childGameObject);
        }

        // Pages are reparented after the loop because moving them during it would shift the child
        // indices being walked.
        foreach (var go in tutorialTable.Values)
        {
            go.transform.parent = standBy;
        }

        window.Close();
    }

    public void OpenByName(string name)
    {
        if (currentTutorial != null)
        {
            currentTutorial.SetActive(false);
            currentTutorial.transform.parent = standBy;
        }

        // An unknown name throws KeyNotFoundException, after the previous page has already been
        // parked.
        currentTutorial = tutorialTable[name];

        currentTutorial.transform.parent = window.CachedTransform;

        window.OpenAtCenter();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }
}
