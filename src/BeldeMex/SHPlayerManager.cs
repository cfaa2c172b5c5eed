/*
 * Moves the camera rig over the tile map and reports the new grid spot to the server. In drag mode
 * (ClickMove), holding the right mouse button moves the rig by mouse motion. In edge mode, the
 * cursor at a screen edge pushes it, and Player_Move holds the target position rather than a
 * velocity. Once the rig stops at least MaxChenge from the last synced spot, ChangePos clamps it
 * and sends grid coordinates through BeldeMexManager. The IsMove setter also freezes tile hover
 * and click through SHChunk.IsStop, and the scroll wheel raises or lowers the child camera.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    public class SHPlayerManager : MonoBehaviour
    {
        public Text posText;

        #region 属性
        public static SHPlayerManager Get;

        /// <summary>
        /// True for right-drag movement, false for screen-edge movement; saved in PlayerPrefs.
        /// </summary>
        private bool ClickMove = true;//鼠标是否点击移动

        /// <summary>
        /// 是否可以移动
        /// </summary>
        public bool CanMove = true;

        /// <summary>
        /// 是否移动中
        /// </summary>
        private bool _ismove;
        public bool IsMove {
            get { return _ismove; }
            set 
            { 
                _ismove = value;
                // Kept in step so tiles ignore the mouse while the view is moving.
                SHChunk.IsStop = value;               
            }
        }
        #endregion

        #region 移动相关        

        float horizontal;
        float vertical;

        /// <summary>
        /// 移动移动方向
        /// </summary>
        Vector3 Player_Move;

        /// <summary>
        /// 视角移动速度/s
        /// </summary>
        public float MoveSpeed = 15f;

        /// <summary>
        /// 安卓端移动速度/s
        /// </summary>
        public float MoveSpeed_Android = 10f;

        /// <summary>
        /// 最小高度
        /// </summary>
        public int MinH = 20;

        /// <summary>
        /// 最大高度
        /// </summary>
        public int MaxH = 50;

        /// <summary>
        /// 单次滚轮改变高度
        /// </summary>
        public float MaxChenge = 0.85f;

        /// <summary>
        /// Position last sent to the server; a move shorter than MaxChenge from it is not reported.
        /// </summary>
        Vector3 Posnew;
        #endregion

        #region 坐标边界限制相关
        //坐标限制
        public float MaxX;
        public float MinX;
        public float MaxZ;
        public float MinZ;
        #endregion

        #region 边界偏移自动
        private Transform PlayerCam;

        //划动偏移
        public float edgeSize;
        public float MoveAmount;
        #endregion

        public Toggle drag_click;
        public Toggle move_click;
        public Transform MoveTip;

        private void Awake()
        {
            Get = this;

            PlayerCam = transform.GetChild(0);
        }

        /// <summary>
        /// 初始化最大最小坐标
        /// </summary>
        /// <param name="XCount"></param>
        /// <param name="YCount"></param>
        public void InitMaxMinXY(int XCount, int YCount)
        {
            // Counts of zero or less leave the inspector bounds. Example: MinX 0 and XCount 40
            // give MaxX 32; MaxZ 0 and YCount 40 give MinZ -34 + 10 = -24.
            if (XCount > 0) MaxX = MinX + XCount - 8f;
            if (YCount > 0) MinZ = MaxZ - YCount * 0.85f + 10f;
        }

        public void SetPos(Vector3 pos)
        {
            transform.position = new Vector3(pos.x, transform.position.y, pos.z);
            Posnew = transform.position;

            // In edge mode Player_Move is the target position, so it is set to the current spot;
            // in drag mode it is a per-frame velocity and starts at zero.
            Player_Move = ClickMove ? Vector3.zero : transform.position;
        }

        /// <summary>
        /// 改变坐标
        /// </summary>
        public void ChangePos()
        {
            //坐标计算 改变自身坐标
            float newX = transform.position.x;
            float newZ = transform.position.z;
            // A positive coordinate is checked only against the maximum, and a negative one only
            // against the minimum.
            if (newX > 0)
                newX = Mathf.Min(newX, MaxX);
            else if (newX < 0)
                newX = Mathf.Max(newX, MinX);
            if (newZ > 0)
                newZ = Mathf.Min(newZ, MaxZ);
            else if (newZ < 0)
                newZ = Mathf.Max(newZ, MinZ);
            transform.position = new Vector3(newX, transform.position.y, newZ);
            Posnew = transform.position;
            
            //改变服务器类数据
            int newZInt = transform.position.z >= 0 ? (int)((transform.position.z + 0.425f) / 0.85) : (int)((transform.position.z - 0.425f) / 0.85);
            // Rows are 0.85 apart and rounded half away from zero. Odd rows, including negative
            // ones since % gives -1, are shifted half a plot. Example: z 0.9 gives row 1, and x
            // 3.3 less 0.5 rounds to 3, so the server gets x 350 and z 85. With z 2.0 the row is
            // 2, and x 3.3 gives 300 and z 170.
            float rowX = transform.position.x - (newZInt % 2 != 0 ? 0.5f : 0f); // odd rows sit half a plot to the right
            int newXInt = (rowX >= 0 ? (int)(rowX + 0.5f) : (int)(rowX - 0.5f)) * 100;
            if (newZInt % 2 != 0)
                newXInt += 50;
            newZInt = newZInt * 85;
            Debug.Log("h:" + newXInt + ";S:" + newZInt);
            Debug.Log(transform.position);
            BeldeMexManager.Get.PlayerMove(newXInt, newZInt, null);//移动
        }

        private void Start()
        {
            if(PlayerPrefs.HasKey("PlayerMove"))
            {
                // The saved value is a bool's string, as written by ChangeMove.
                ClickMove = bool.Parse(PlayerPrefs.GetString("PlayerMove"));
            }
            drag_click.isOn = ClickMove;
            move_click.isOn = !ClickMove;
            // ChangeMove flips the mode instead of reading its argument, so it relies on firing
            // once per real change of drag_click.
            drag_click.onValueChanged.AddListener(ChangeMove);
        }

        public void ChangeMove(bool ison)
        {
            ClickMove = !ClickMove;
            Player_Move = ClickMove ? Vector3.zero : transform.position;
            Debug.Log("点击拖动：" + ClickMove.ToString());
            PlayerPrefs.SetString("PlayerMove", ClickMove.ToString());
        }

        public void SetIsMove()
        {
            IsMove = true;
            // Starting a move closes the tile click dialog.
            ChunkClickDialogue.Instance.Close();
        }

        private void Update()
        {
            if (BeldeMexManager.Get.IsGame)
            {
                if (CanMove)//可以移动时
                {
                    // This returns from Update, so while the pointer is over UI the scroll wheel
                    // and position text are skipped too.
                    if (Tools.IsTouchUI()) return;

                    if (ClickMove)
                    {
                        //移动开启
                        if (Input.GetMouseButtonDown(1))
                        {
                            SetIsMove();
                            Cursor.visible = false;
                        }

                        //移动结束，改变自己坐标，改变服务器类数据，归还地块组显示
                        if (Input.GetMouseButtonUp(1))
                        {
                            // Releasing the button ends the move; only a move of at least
                            // MaxChenge (0.85 by default) is reported.
                            IsMove = false;
                            Cursor.visible = true;
                            if (Vector3.Distance(transform.position, Posnew) >= MaxChenge)
                            {
                                ChangePos();
                            }
                        }

                        /* 鼠标移动视角 改变世界坐标*/
                        if (IsMove == true)
                        {
                            //纵坐标移动
                            vertical = Input.GetAxis("Mouse X");
                            // Mouse X drives forward motion and the negated Mouse Y drives
                            // sideways motion. Each is zeroed only when it would push further past
                            // a bound, so moving back inside stays free.
                            if ((transform.position.z >= MaxZ && vertical > 0) || (transform.position.z <= MinZ && vertical < 0)) //纵向移动坐标范围限制
                            {
                                vertical = 0;
                            }

                            //横坐标移动
                            horizontal = -Input.GetAxis("Mouse Y");
                            if ((transform.position.x >= MaxX && horizontal > 0) || (transform.position.x <= MinX && horizontal < 0))//横向移动坐标范围限制
                            {
                                horizontal = 0;
                            }
                            // Speed is MoveSpeed per unit of mouse input per second, applied in
                            // the rig's local space by Translate.
                            Player_Move = (transform.forward * vertical + transform.right * horizontal) * MoveSpeed;

                            transform.Translate(Player_Move * Time.deltaTime);
                        }
                    }
                    else
                    {
                        // IsMove stays false unless an edge below sets it again this frame, so it
                        // is true only while the cursor sits on an edge.
                        IsMove = false;

                        //上
                        if (Input.mousePosition.y > Screen.height - edgeSize)
                        {
                            // Top and bottom edges move along x, and left and right along z, each
                            // clamped to its bound. MoveShow lights the matching arrow: 0 top, 1
                            // bottom, 2 left, 3 right.
                            Player_Move.x += MoveAmount * Time.deltaTime;
                            SetIsMove();

                            if (Player_Move.x >= MaxX) Player_Move.x = MaxX;

                            MoveShow(0, true);
                        }

                        //下
                        if (Input.mousePosition.y < edgeSize)
                        {
                            Player_Move.x -= MoveAmount * Time.deltaTime;
                            SetIsMove();

                            if (Player_Move.x <= MinX) Player_Move.x = MinX;

                            MoveShow(1, true);
                        }

                        //左
                        if (Input.mousePosition.x < edgeSize)
                        {
                            Player_Move.z += MoveAmount * Time.deltaTime;
                            SetIsMove();

                            if (Player_Move.z >= MaxZ) Player_Move.z = MaxZ;

                            MoveShow(2, true);
                        }

                        //右
                        if (Input.mousePosition.x > Screen.width - edgeSize)
                        {
                            Player_Move.z -= MoveAmount * Time.deltaTime;
                            SetIsMove();

                            if (Player_Move.z <= MinZ) Player_Move.z = MinZ;

                            MoveShow(3, true);
                        }

                        // Writes Player_Move as the full position, y included.
                        transform.position = Player_Move;


                        if (!IsMove) MoveShow();
                        // Once the cursor leaves every edge, the arrows hide and, if the rig is
                        // far enough from the last sync, the spot is reported.
                        if (!IsMove && Vector3.Distance(transform.position, Posnew) >= MaxChenge)
                        {
                            ChangePos();
                        }
                    }
                }

                /* 滚轮控制摄像机高度 */
                if (Input.GetAxis("Mouse ScrollWheel") > 0 && PlayerCam.position.y > MinH)
                {
                    // Scrolling up lowers the camera by 0.5 while it is above MinH. The check
                    // comes before the step, so the camera can end up to 0.5 past a limit (20.3
                    // goes to 19.8).
                    PlayerCam.position += Vector3.down * 0.5f;
                }

                if (Input.GetAxis("Mouse ScrollWheel") < 0 && PlayerCam.position.y < MaxH)
                {
                    PlayerCam.position += Vector3.up * 0.5f;
                }

                // Shown as (z, x).
                posText.text = "(" + transform.position.z.ToString("0.00") + "," + transform.position.x.ToString("0.00") + "）";
            }
        }

        private void MoveShow(int index = 0, bool show = false)
        {
            if (show)
            {
                // Tip children 0 to 3 are the four edge arrows; hiding walks all four, so MoveTip
                // needs at least four children.
                MoveTip.GetChild(index).gameObject.SetActive(true);
                MoveTip.gameObject.SetActive(true);
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    MoveTip.GetChild(i).gameObject.SetActive(false);
                }
                MoveTip.gameObject.SetActive(false);
            }
        }
    }
}
