/*
 * Drives private messaging. A toggle button opens a name search, typing filters DiaPlayerList, and
 * picking a player fills the input and opens DialogueCtrl for that account. StartCDTime also
 * resets the search, sets the shared cooldown flag, and runs a DOTween fill on cdImage from 1 to 0
 * over cdTime seconds. The flag is cleared when the fill ends, and while it is set the toggle
 * cannot open the search.
 */
using BeldeMex;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PointToPlayerDia : MonoBehaviour
{
    public InputField inputField;
    public DiaPlayerList playerList;
    public GameObject noUserObj;
    public DialogueCtrl dialogueCtrl;
    public GameObject maskObj;

    /// <summary>
    /// Whether the search UI is open; ClickDiaButton branches on it and OpenSearch sets it.
    /// </summary>
    bool isShow;

    public Image cdImage;

    private void Awake()
    {
        SetInputEvent();
        cdImage.gameObject.SetActive(false);

        playerList.RegistClickItemEvent((account, _name) =>
        {
            // Setting the text fires onValueChanged, which closes the dialogue and re-runs the
            // search. That is why dialogueCtrl.Show and playerList.Close come after this line.
            inputField.text = _name;
            dialogueCtrl.Show(account);
            playerList.Close();
        });
        // OpenSearch runs after a message is sent and resets the search to an empty, open state.
        dialogueCtrl.SetSendMesageEvent(OpenSearch);
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void SetInputEvent()
    {
        // Every edit closes the open dialogue. An empty string hides the list and the no-user
        // notice instead of searching.
        inputField.onValueChanged.AddListener((str) =>
        {
            dialogueCtrl.Close();
            if (!string.IsNullOrEmpty(str))
            {
                SelectUser(str);
            }
            else
            {
                noUserObj.SetActive(false);
                playerList.Close();
            }
        });

        inputField.onEndEdit.AddListener((str) =>
        {
            Debug.Log("endedit: " + str);

        });
    }

    public void ClickDiaButton()
    {
        if (isShow)
        {
            playerList.Close();
            dialogueCtrl.Close();
            noUserObj.SetActive(false);
            inputField.gameObject.SetActive(false);
            maskObj.gameObject.SetActive(false);
            isShow = false;
        }
        else
        {
            // During cooldown the button can still close the search but cannot open it.
            if (PlayerDiaMessageManager.Instance.IsCDTime)
            {
                return;
            }

            OpenSearch();
        }
    }

    /// <summary>
    /// Opens the search input and clears its text.
    /// </summary>
    void OpenSearch()
    {
        maskObj.gameObject.SetActive(true);
        playerList.Close();
        inputField.gameObject.SetActive(true);
        noUserObj.SetActive(false);
        // When the field held text, clearing it fires onValueChanged with an empty string, which
        // also closes the dialogue and the list.
        inputField.text = "";
        isShow = true;
    }

    void SelectUser(string key)
    {
        playerList.Show();
        playerList.Select(key);
        // Must run after Select, because IsExitsUser reads the row visibility that Select has just
        // set.
        noUserObj.SetActive(!playerList.IsExitsUser());
    }

    public void StartCDTime()
    {
        OpenSearch();
        PlayerDiaMessageManager.Instance.IsCDTime = true;
        cdImage.gameObject.SetActive(true);
        cdImage.fillAmount = 1;
        Sequence sequence= DOTween.Sequence();
        sequence.Append(cdImage.DOFillAmount(0, PlayerDiaMessageManager.Instance.cdTime));
        // Runs only after the full tween, 60 seconds with the default cdTime.
        sequence.AppendCallback(() =>
        {
            cdImage.gameObject.SetActive(false);
            PlayerDiaMessageManager.Instance.IsCDTime = false;
        });
    }
}
