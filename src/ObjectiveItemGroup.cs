/*
 * Builds one objective row per ObjectiveItemInfo under the layout parent and reports the group's
 * height to ObjectiveDisplayManager. Initialize must run before UpdateGroup, because it fetches
 * the RectTransform and fills objectiveItems. Each row gets its label text, its CanvasGroup and a
 * back reference to this group. UpdateGroup hides the group when no row is visible and otherwise
 * sizes it from the visible row count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ObjectiveItemInfo
{
    public string labelText;
}

public class ObjectiveItemGroup : MonoBehaviour
{
    public List<ObjectiveItemInfo> objectiveItemInfos;
    [SerializeField] public bool alwaysVisible = false;
    [SerializeField] private VerticalLayoutGroup objectiveItemParent;
    public GameObject moreObjectivesDivider;
    public GameObject background;

    private RectTransform rectTransform;
    [HideInInspector] public List<ObjectiveItem> objectiveItems;

    [SerializeField] private GameObject minorObjectiveItemPrefab;
    [SerializeField] private GameObject majorObjectiveItemPrefab;

    private ObjectiveItem cachedObjectiveItem;

    public void Initialize()
    {
        rectTransform = GetComponent<RectTransform>();

        for (int i = 0; i < objectiveItemInfos.Count; i++)
        {
            GenerateObjectiveItem(i);
        }
    }

    private void GenerateObjectiveItem(int index)
    {
        ObjectiveItemInfo info = objectiveItemInfos[index];
        // Only the last info uses the major prefab; every earlier one gets the minor prefab.
        GameObject prefab = index == objectiveItemInfos.Count - 1 ? majorObjectiveItemPrefab : minorObjectiveItemPrefab;

        objectiveItems.Add(Instantiate(prefab, objectiveItemParent.transform).GetComponent<ObjectiveItem>());
        cachedObjectiveItem = objectiveItems[objectiveItems.Count - 1];
        cachedObjectiveItem.label.text = info.labelText;
        cachedObjectiveItem.cg = objectiveItems[objectiveItems.Count - 1].GetComponent<CanvasGroup>();
        cachedObjectiveItem.group = this;
    }

    public float UpdateGroup()
    {
        if (VisibleItemsInGroup() == 0)
        {
            gameObject.SetActive(false);
            return 0;
        }

        gameObject.SetActive(true);

        // The formula reduces to 40 per visible item plus 10, so three visible items give 130.
        float height = (40 + 10f / VisibleItemsInGroup()) * VisibleItemsInGroup();

        // An active divider adds 10 units and raises the background's bottom edge to 12.5 instead
        // of 2.5.
        if (moreObjectivesDivider.activeInHierarchy)
        {
            height += 10;
            background.GetComponent<RectTransform>().offsetMin = new Vector2(rectTransform.offsetMin.x, 12.5f);
        }
        else
        {
            background.GetComponent<RectTransform>().offsetMin = new Vector2(rectTransform.offsetMin.x, 2.5f);
        }

        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
        return height;
    }

    /// <summary>
    /// Counts Completed, Active and Disabled items alike; only Hidden ones are left out.
    /// </summary>
    private int VisibleItemsInGroup()
    {
        int counter = 0;
        for (int i = 0; i < objectiveItems.Count; i++)
        {
            if (objectiveItems[i].State != ObjectiveItemState.Hidden)
            {
                counter++;
            }
        }

        return counter;
    }
}
