/*
 * Lists words under mastered and not-mastered headings. Refresh destroys the previous clones,
 * shows each heading only when its list has entries, and clones the matching template once per
 * word. It then starts Tools.UpdateLayout coroutines on both templates' RectTransforms. Clones are
 * tracked per list so that Clear can destroy them.
 */
using System.Collections.Generic;
using BeldeMex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WrongWordsCtrl : MonoBehaviour
{
    public Transform not_masterPrefab;
    public Transform masterPrefab;
    public GameObject not_masterTitleObj;
    public GameObject masterTitleObj;
    private List<GameObject> notMasterObjs;
    private List<GameObject> masterObjs;


    // Start is called before the first frame update
    private void Start()
    {
        // The templates stay hidden; only their clones are shown.
        not_masterPrefab.gameObject.SetActive(false);
        masterPrefab.gameObject.SetActive(false);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void Refresh(WrongWordData data)
    {
        Clear();
        masterTitleObj.gameObject.SetActive(data.master != null && data.master.Count > 0);
        not_masterTitleObj.gameObject.SetActive(data.not_master != null && data.not_master.Count > 0);
        // The loops read both lists directly, so data must carry both lists; an empty list only
        // hides its heading.
        foreach (var str in data.master)
        {
            CreateObj(str, true);
        }

        foreach (var str in data.not_master)
        {
            CreateObj(str, false);
        }

        StartCoroutine(Tools.UpdateLayout(not_masterPrefab.GetComponent<RectTransform>(), null));
        StartCoroutine(Tools.UpdateLayout(masterPrefab.GetComponent<RectTransform>(), null));
    }


    private void CreateObj(string str, bool isMaster)
    {
        var ptf = isMaster ? masterPrefab : not_masterPrefab;
        // The clone goes under the template's parent, so it sits beside the template in the same
        // layout.
        var obj = Instantiate(ptf, ptf.parent);
        obj.GetComponentInChildren<TextMeshProUGUI>().text = str;
        obj.gameObject.SetActive(true);
        if (isMaster)
        {
            // The lists are created on first use; Clear handles them being null.
            if (masterObjs == null)
                masterObjs = new List<GameObject>();
            masterObjs.Add(obj.gameObject);
        }
        else
        {
            if (notMasterObjs == null)
                notMasterObjs = new List<GameObject>();
            notMasterObjs.Add(obj.gameObject);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys every tracked clone and empties both lists; the templates are never in these lists.
    /// </summary>
    private void Clear()
    {
        if (notMasterObjs != null && notMasterObjs.Count > 0)
        {
            for (var i = 0; i < notMasterObjs.Count; i++)
            {
                Destroy(notMasterObjs[i]);
            }

            notMasterObjs.Clear();
        }

        if (masterObjs != null && masterObjs.Count > 0)
        {
            for (var i = 0; i < masterObjs.Count; i++)
            {
                Destroy(masterObjs[i]);
            }

            masterObjs.Clear();
        }
    }
}
