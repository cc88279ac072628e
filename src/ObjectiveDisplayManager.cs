/*
 * Shows the objective list, gives each objective a completed, active, hidden or disabled state,
 * sizes the layout to the visible rows, and fades the panel in and out. Awake collects the child
 * groups and has each build its items. It then flattens those items into objectiveItems in group
 * order and calls UpdateStates(0). Each UpdateStates call shows the panel for 2.5 seconds, and
 * Update then counts that time down before fading out. Each fade starts from the current alpha and
 * first stops any fade that is running.
 */
using PlatformerCameraController;
using PlatformerCharacter;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectiveDisplayManager : MonoBehaviour
{
    private float visibleTime = 2.5f;
    private float fadingDuration = 1f;
    [SerializeField] private RectTransform groupParent;
    [SerializeField] private RectTransform groupParentParent;
    [SerializeField] private GameObject objectivesBetweenDividerPrefab;

    [Header("Debug")]
    public List<ObjectiveItem> objectiveItems = new List<ObjectiveItem>();

    private int activeMajorObjectiveIndex;
    private List<ObjectiveItemGroup> objectiveItemGroups;

    private CanvasGroup cg;

    private void Awake()
    {
        cg = GetComponent<CanvasGroup>();
        InitializeObjectiveItems();
    }

    private void Update()
    {
        // Fade-out starts only when alpha is exactly 1. A fade-in still running when the time runs
        // out therefore delays it, and once FadeOut lowers alpha this branch stops restarting it.
        if (visibleTime > 0)
        {
            visibleTime -= Time.deltaTime;
        }
        else if (cg.alpha == 1)
        {
            StopAllCoroutines();
            StartCoroutine(FadeOut());
        }
    }

    private void InitializeObjectiveItems()
    {
        objectiveItemGroups = GetComponentsInChildren<ObjectiveItemGroup>().ToList();

        for (int i = 0; i < objectiveItemGroups.Count; i++)
        {
            objectiveItemGroups[i].Initialize();
            objectiveItems.AddRange(objectiveItemGroups[i].objectiveItems);
        }

        UpdateStates(0);
    }

    /// <summary>
    /// newActiveObjectiveIndex must be a valid index into objectiveItems. Example with groups of 3
    /// and 2 items (flat indices 0-4) and index 1: the major index becomes 2 and items 0-4 start as
    /// Completed, Active, Hidden, Hidden, Hidden. Items 4 and 2 are then set Disabled, so the first
    /// group shows three rows and the second shows one.
    /// </summary>
    public void UpdateStates(int newActiveObjectiveIndex)
    {
        MakeVisibleFor(2.5f);

        activeMajorObjectiveIndex = objectiveItems.IndexOf(objectiveItems[newActiveObjectiveIndex].group.objectiveItems[objectiveItems[newActiveObjectiveIndex].group.objectiveItems.Count - 1]);

        for (int i = 0; i < objectiveItems.Count; i++)
        {
            if (i < newActiveObjectiveIndex)
            {
                objectiveItems[i].State = ObjectiveItemState.Completed;
            }
            else if (i == newActiveObjectiveIndex)
            {
                objectiveItems[i].State = ObjectiveItemState.Active;
            }
            else
            {
                objectiveItems[i].State = ObjectiveItemState.Hidden;
            }
        }

        // The final objective is always Disabled, and Disabled counts as visible, so the last
        // group is never collapsed by UpdateGroup.
        objectiveItems[objectiveItems.Count - 1].State = ObjectiveItemState.Disabled;

        // When the active item is itself its group's last item, it stays Active; otherwise that
        // last item shows as Disabled.
        if (activeMajorObjectiveIndex != newActiveObjectiveIndex)
        {
            objectiveItems[activeMajorObjectiveIndex].State = ObjectiveItemState.Disabled;
        }

        UpdateHeight();
    }

    private void UpdateHeight()
    {
        float height = 0;

        // Dividers are cleared first because UpdateGroup reads a divider's active state to add its
        // 10 units, so only the active group's divider may count.
        foreach (ObjectiveItemGroup group in objectiveItemGroups)
        {
            group.moreObjectivesDivider.SetActive(false);
        }

        if (objectiveItemGroups.IndexOf(objectiveItems[activeMajorObjectiveIndex].group) < objectiveItemGroups.Count - 1)
        {
            objectiveItems[activeMajorObjectiveIndex].group.moreObjectivesDivider.SetActive(true);
        }

        for (int i = 0; i < objectiveItemGroups.Count; i++)
        {
            height += objectiveItemGroups[i].UpdateGroup();
        }

        groupParent.sizeDelta = new Vector2(groupParent.sizeDelta.x, height);
        groupParent.anchoredPosition = new Vector2(0, height / 2 + 5);

        float heightGP = 0;

        // Picks the groups UpdateGroup just left active, which relies on the loop above running
        // first.
        List<ObjectiveItemGroup> disabledGroup = new List<ObjectiveItemGroup>();
        foreach (ObjectiveItemGroup group in objectiveItemGroups)
        {
            if (group.gameObject.activeInHierarchy)
            {
                disabledGroup.Add(group);
            }
        }


        // Sums at most the last three of those groups, plus 10, to size the outer frame; with five
        // active groups only indices 2, 3 and 4 count.
        for (int i = disabledGroup.Count > 2 ? disabledGroup.Count - 3 : 0; i < disabledGroup.Count; ++i)
        {
            heightGP += disabledGroup[i].UpdateGroup();
        }

        groupParentParent.sizeDelta = new Vector2(groupParentParent.sizeDelta.x, heightGP + 10f);
    }

    public void MakeVisibleFor(float duration)
    {
        visibleTime = duration;
        StopAllCoroutines();
        StartCoroutine(FadeIn());
    }

    /// <summary>
    /// The fade-in runs over half of fadingDuration, so 0.5 s from zero alpha with the default of
    /// 1.
    /// </summary>
    public IEnumerator FadeIn()
    {
        // Converts current alpha to elapsed seconds so an interrupted fade does not jump.
        float time = cg.alpha * (fadingDuration / 2);

        while (time < fadingDuration / 2)
        {
            time += Time.deltaTime;
            cg.alpha = time / (fadingDuration / 2);
            yield return null;
        }

        cg.alpha = 1;
    }

    public IEnumerator FadeOut()
    {
        float time = cg.alpha * fadingDuration;

        while (time > 0)
        {
            time -= Time.deltaTime;
            cg.alpha = time / fadingDuration;
            yield return null;
        }

        cg.alpha = 0;
    }
}
