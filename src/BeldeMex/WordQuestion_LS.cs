/*
 * Listen-and-arrange question: the word's audio plays, and the player rebuilds the word from
 * shuffled letter tiles. Show clears the previous tiles and sets the time limit. It then creates
 * one slot per character of the word and one tile per non-space character. Clicking a tile moves
 * its letter into the first unfilled slot found in emptyTfDic, and clicking a filled slot hands
 * the letter back to its tile. emptyTfDic maps each slot to its placed tile or null, and IsDone
 * and IsRight compare slot names, which hold the expected letters, with tile names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



namespace BeldeMex
{
    /// <summary>
    /// 听音排序
    /// </summary>
    public class WordQuestion_LS : WordQuestionBase
    {
        //填充内容
        public Transform emptyPrefab;
        //随机内容
        public Transform solidPrefab;
        [SerializeField]
        private AudioClip wordClip;
        //内容区域
        public RectTransform contentRect;
        //提示
        public Text tipText;

        /// <summary>
        /// 记录当前
        /// </summary>
        Dictionary<Transform, Transform> emptyTfDic = new Dictionary<Transform, Transform>();
        /// <summary>
        /// Holds every tile made for the current word so Clear can destroy them; emptyTfDic above
        /// maps each slot to its placed tile or null, and space slots stay null.
        /// </summary>
        List<GameObject> solidTfList = new List<GameObject>();

        protected override void Awake()
        {
            base.Awake();
        }


        protected override void Update()
        {
            base.Update();
            // Enter submits only while the panel is showing.
            if (Input.GetKeyDown(KeyCode.Return)&&isShow)
            {
                UnityUISingleton<QuestionManager>.Instance.OnSubmitButtonClicked();
            } 
        }

        /// <summary>
        /// 显示
        /// </summary>
        /// <param name="word"></param>
        public override void Show(WordScore word)
        {
            // Slots and tiles from the previous word are removed first, otherwise its letters
            // would stay in the grids.
            Clear();
            base.Show(word);
            wordScore = word;
            // Words of up to five characters get 18 seconds, longer ones three per character, so
            // an eight-letter word gets 24; spaces count toward the length.
            if (wordScore.word.Length <= 5)
            {
                TIMER = 18f;
            }
            else
            {
                TIMER = wordScore.word.Length * 3;
            }
            timer = TIMER;
            // Cleared so the listen button stays silent until this word's clip has loaded.
            wordClip = null;

            //获取单词音频
            LoadAudioClip();
            SetTipInfo();
            SetCellSize();
            //初始化
            InitEmpty();
            InitSolid();
            StartCoroutine(Tools.UpdateLayout(contentRect));
        }

        /// <summary>
        /// 设置CellSize
        /// </summary>
        private void SetCellSize()
        {
            GridLayoutGroup _gridLayoutGroup_Empty = emptyPrefab.parent.GetComponent<GridLayoutGroup>();
            GridLayoutGroup _gridLayoutGroup_Solid = solidPrefab.parent.GetComponent<GridLayoutGroup>();
            // Words longer than nine characters get 80-unit cells in both grids; shorter words
            // leave the cell size as it is.
            if (wordScore.word.Length > 9)
            {
                _gridLayoutGroup_Empty.cellSize = 80 * Vector2.one;
                _gridLayoutGroup_Solid.cellSize = 80 * Vector2.one;
            }
        }

        /// <summary>
        /// 设置提示文本
        /// </summary>
        private void SetTipInfo()
        {
            tipText.text = "";
            tipText.gameObject.SetActive(false);
            // The tip is the first non-empty of c1, c2 and c3; it starts hidden until
            // OnTipBtnEvent toggles it, and it stays empty if none is found.
            WordData.WordObj _word = Data.FindMasterWordByMySQL(wordScore.word);
            if (_word != null)
            {
                if (!string.IsNullOrEmpty(_word.c1)) { tipText.text = _word.c1; return; }
                if (!string.IsNullOrEmpty(_word.c2)) { tipText.text = _word.c2; return; }
                if (!string.IsNullOrEmpty(_word.c3)) { tipText.text = _word.c3; return; }
            }
        }


        /// <summary>
        /// 单词提示
        /// </summary>
        public void OnTipBtnEvent()
        {
            tipText.gameObject.SetActive(!tipText.gameObject.activeSelf);
        }

        /// <summary>
        /// 清理缓存
        /// </summary>
        private void Clear()
        {
            List<Transform> _keys = new List<Transform>(emptyTfDic.Keys);
            if (_keys.Count > 0)
            {
                for (int i = 0; i < _keys.Count; i++)
                {
                    // Destroy removes the objects at the end of the frame, but the map and list
                    // are emptied right away so the new word starts from nothing.
                    Destroy(_keys[i].gameObject);
                }
                _keys.Clear();
                emptyTfDic.Clear();
            }
            if (solidTfList.Count > 0)
            {
                for (int i = 0; i < solidTfList.Count; i++)
                {
                    Destroy(solidTfList[i]);
                }
                solidTfList.Clear();
            }
        }

        /// <summary>
        /// 生成字母
        /// </summary>
        private void InitEmpty()
        {
            var letterList = wordScore.word;
            for (int i = 0; i < letterList.Length; i++)
            {
                char _str = letterList[i];
                // Spaces get a slot too, so slots line up one to one with the word's characters.
                CreateEmpty(_str.ToString());
            }
            StartCoroutine(Tools.UpdateLayout(emptyPrefab.parent.GetComponent<RectTransform>()));
        }

        /// <summary>
        /// 生成随机答案
        /// </summary>
        private void InitSolid()
        {
            //完成对应数量的随机生成
            List<char> _shuffled = Tools.GetRandomList<char>(new List<char>(wordScore.word.ToCharArray()));
            foreach (var letter in _shuffled)
            {
                // Spaces get no tile; their slots stay unfilled and the checks skip them.
                if (letter == ' ')
                {
                    continue;
                }
                CreateSolid(letter.ToString());
            }
            StartCoroutine(Tools.UpdateLayout(solidPrefab.parent.GetComponent<RectTransform>()));
        }

        /// <summary>
        /// 生成字母
        /// </summary>
        private void CreateEmpty(string letter)
        {
            Transform _emptyTf = Instantiate<Transform>(emptyPrefab, emptyPrefab.parent);
            // A space slot hides its first child and, being named " ", is skipped by DoAnswer,
            // IsDone and IsRight.
            if (letter == " ")
            {
                _emptyTf.GetChild(0).gameObject.SetActive(false);
            }
            else
            {
                // Other slots start empty; the name set below holds the expected letter that
                // IsRight compares with.
                _emptyTf.GetChild(1).GetComponentInChildren<Text>().text = "";
            }
            _emptyTf.gameObject.SetActive(true);
            _emptyTf.name = letter;
            // Clicking the letter shown in a slot returns it to its tile.
            _emptyTf.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
            {
                ResetLetter(_emptyTf);
            });
            emptyTfDic.Add(_emptyTf, null);
        }

        private void ResetLetter(Transform emptyTf)
        {
            // Slots and tiles are locked once the timer has stopped, as after submission or during
            // the review.
            if (!isTimer)
            {
                return;
            }
            emptyTf.GetChild(1).gameObject.SetActive(false);
            // If the slot holds a tile, that tile's button is shown again and the slot becomes
            // free; okBtn is disabled again because a slot is now empty.
            if (emptyTfDic.TryGetValue(emptyTf, out Transform _solidTf))
            {
                emptyTf.GetChild(1).gameObject.SetActive(false);
                _solidTf.GetChild(1).gameObject.SetActive(true);
                emptyTfDic[emptyTf] = null;
                okBtn.interactable = IsDone();
            }
        }

        /// <summary>
        /// 生成随机
        /// </summary>
        /// <param name="v"></param>
        private void CreateSolid(string v)
        {
            Transform _solidTf = Instantiate<Transform>(solidPrefab, solidPrefab.parent);
            // The tile's name holds its letter; DoAnswer copies it into the slot, and IsRight
            // compares it.
            _solidTf.GetChild(1).GetComponentInChildren<Text>().text = v;
            _solidTf.gameObject.SetActive(true);
            _solidTf.name = v;
            _solidTf.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
            {
                DoAnswer(_solidTf);
            });
            solidTfList.Add(_solidTf.gameObject);
        }

        /// <summary>
        /// 选择答案
        /// </summary>
        /// <param name="solidTf"></param>
        private void DoAnswer(Transform solidTf)
        {
            if (!isTimer)
            {
                return;
            }
            // The tile's button stays hidden while its letter sits in a slot.
            solidTf.GetChild(1).gameObject.SetActive(false);
            Transform _emptyTf = null;
            //获取最近的一个空位
            foreach (var tfKey in emptyTfDic)
            {
                if (tfKey.Key.name == " ")
                {
                    continue;
                }
                if (tfKey.Value == null)
                {
                    _emptyTf = tfKey.Key;
                    break;
                }
            }
            // Example: placing tile "a" into slot "b" shows "a" in that slot and records the tile,
            // and IsRight later counts it as wrong.
            _emptyTf.GetChild(1).GetComponentInChildren<Text>().text = solidTf.name;
            _emptyTf.GetChild(1).gameObject.SetActive(true);
            emptyTfDic[_emptyTf] = solidTf;

            //答案初选
            okBtn.interactable = IsDone();
        }

        /// <summary>
        /// 初步判断是否完成
        /// </summary>
        /// <returns></returns>
        private bool IsDone()
        {
            // True when every non-space slot holds a tile; it only enables okBtn and does not
            // check the letters.
            bool _isDone = true;
            foreach (var item in emptyTfDic)
            {
                if (item.Key.name == " ")
                {
                    continue;
                }
                if (item.Value == null)
                {
                    _isDone = false;
                    break;
                }

            }

            return _isDone;
        }


        /// <summary>
        /// 判断正确答案
        /// </summary>
        /// <returns></returns>
        public bool IsRight()
        {
            // Tiles are matched by letter, so for a word with two "o"s either "o" tile fits either
            // place. A non-space slot left empty, as after a timeout, also makes the answer wrong.
            bool _isRight = true;
            foreach (var item in emptyTfDic)
            {
                if (item.Key.name == " ")
                {
                    continue;
                }
                if (item.Value != null && item.Key.name != item.Value.name)
                {
                    _isRight = false;
                    break;
                }
                //超时为0
                if (item.Key.name != " " && item.Value == null)
                {
                    _isRight = false;
                    break;
                }
            }

            return _isRight;
        }


        private void LoadAudioClip()
        {
            // On success the clip is kept for replay and played at once; on failure only a log
            // line is written and the listen button stays silent.
            StartCoroutine(WebTools.LoadWordAudio(Tools.RemoveSymbol_WordChecker(wordScore.word), (result, clip) =>
            {
                if (result)
                {
                    this.wordClip = clip;
                    OnListenBtnEvent();
                }
                else
                {
                    Debug.Log("获取单词音频失败");
                }
            }));
        }


        /// <summary>
        /// 监听
        /// </summary>
        public void OnListenBtnEvent()
        {
            if (wordClip == null)
            {
                return;
            }
            AudioController.Instance.PlayByClip(wordClip);
        }


        /// <summary>
        /// The review shows the word exactly as given, spaces included.
        /// </summary>
        public override void SetAnswerDetails()
        {
            base.SetAnswerDetails();
            //正确答案
            answerText.text = wordScore.word;
        }
    }
}
