/*
 * Singleton panel that owns the loading and no-data overlays and tracks the selected tag button.
 * Changing the tag closes the previous tag's panel and deselects it before the new one is stored.
 */
using UnityEngine;

public class MyInfo : UnityUISingleton<MyInfo>
{
    public GameObject loadingObj, noDataObj;

    private TagButton _tag;
    TagButton Tag
    {
        get { return _tag; }
        set
        {
            // Selecting the same tag again skips closing, so its panel is shown again while still
            // open.
            if (_tag != null && _tag != value)
            {
                _tag.panel.Close();
                _tag.CancleSelectTag();
            }

            _tag = value;
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void Show()
    {
        base.Show();
    }

    public void ShowLoading()
    {
        loadingObj.SetActive(true);
    }

    public void CloseLoading()
    {
        loadingObj.SetActive(false);
    }

    public void ShowNoData()
    {
        noDataObj.SetActive(true);
    }

    public void CloseNoData()
    {
        noDataObj.SetActive(false);
    }

    public void OnTagButtonClicked(TagButton target)
    {
        // Tag clicks are ignored while the loading overlay is visible.
        if (loadingObj.activeSelf)
        {
            return;
        }

        Tag = target;
        Tag.SelectTag();
        Tag.panel.Show();
    }
}
