/*
 * Builds the list of post-harvest stages and their controls from the current crop each time the
 * component is enabled. Every group, control item and spacer is taken from the shared object pool
 * and tracked in a list. ClearAll releases them all back to the pool before the list is rebuilt.
 * Nothing is built when there is no worlds manager or no current crop.
 */
using System.Collections.Generic;
using UnityEngine;

public class PostHarvestControlList : MonoBehaviour
{
    [SerializeField] private GameObject groupPrefab;
    [SerializeField] private GameObject groupSpacerPrefab;
    [SerializeField] private GameObject itemPrefab;

    private List<GameObject> groups = new List<GameObject>();
    private List<GameObject> groupSpacers = new List<GameObject>();
    private List<GameObject> items = new List<GameObject>();

    void OnEnable()
    {
        // Clearing comes first, so a list enabled again after its crop changed does not keep stale
        // rows.
        ClearAll();

        if (WorldsManager.Instance == null || WorldsManager.Instance.CurrentCrop == null)
        {
            return;
        }
        Populate(WorldsManager.Instance.CurrentCrop.GrowthStagesData);
    }

    /// <summary>
    /// Items are released first because they sit under group objects. Each list is cleared
    /// afterwards, so objects that are back in the pool are not released twice.
    /// </summary>
    private void ClearAll()
    {
        foreach (var item in this.items)
        {
            item.GetComponent<GameObjectPooledInstance>().Release();
        }
        foreach (var group in this.groups)
        {
            group.GetComponent<GameObjectPooledInstance>().Release();
        }
        foreach (var spacer in this.groupSpacers)
        {
            spacer.GetComponent<GameObjectPooledInstance>().Release();
        }

        this.items.Clear();
        this.groups.Clear();
        this.groupSpacers.Clear();
    }

    private void Populate(Slash.Unity.DataBind.Core.Data.Collection<PostHarvestGrowthStage> stages)
    {
        // At most five stages are shown. Spacers go only between groups, so three stages give
        // group, spacer, group, spacer, group: three groups and two spacers.
        var cycleCount = Mathf.Min(5, stages.Count);
        for (var i = 0; i < cycleCount; i++)
        {
            var cycle = stages[i];
            this.CreateGroup(cycle);
            if (i < cycleCount - 1)
            {
                this.CreateSpacer();
            }
        }
    }

    private void CreateGroup(PostHarvestGrowthStage stage)
    {
        var groupGO = GameObjectPool.Instance.Get(this.groupPrefab);
        groupGO.transform.SetParent(this.transform);
        groupGO.transform.localScale = Vector3.one;

        var group = groupGO.GetComponent<PostHarvestControlGroup>();
        group.SetHasControls(stage.Controls.Count > 0);
        // Stage is zero-based in the data and shown one-based, so stage 0 is labelled "1".
        group.SetStage(stage.Stage + 1);

        foreach (CropControlInfo ctrl in stage.Controls)
        {
            CreateControl(groupGO, ctrl);
        }

        this.groups.Add(groupGO);
    }

    private void CreateControl(GameObject groupGO, CropControlInfo control)
    {
        var itemGO = GameObjectPool.Instance.Get(this.itemPrefab);
        itemGO.transform.SetParent(groupGO.transform);
        itemGO.transform.localScale = Vector3.one;

        var item = itemGO.GetComponent<PostHarvestControlListItem>();
        item.SetControl(control);

        this.items.Add(itemGO);
    }

    private void CreateSpacer()
    {
        var spacerGO = GameObjectPool.Instance.Get(this.groupSpacerPrefab);
        spacerGO.transform.SetParent(this.transform);
        spacerGO.transform.localScale = Vector3.one;

        this.groupSpacers.Add(spacerGO);
    }
}
