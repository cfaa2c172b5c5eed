/*
 * Drives a six-neighbour tile map scene. On start it reads a bundled map table, restores music
 * settings, shows a loading overlay and chains coroutines: they sync versioned asset bundles,
 * fetch the castle list, request the player's map and then start play, while a browser panel and a
 * five-minute heartbeat run alongside. Map responses pass through DisMapData, which rebuilds the
 * tile data dictionary, reuses or creates tile views and regroups them by owner. Server callbacks
 * such as AcquireArea, LossArea and AttackArea then edit that shared state in place, and lookups
 * like GetChunk, GetArea and JudgeArea read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace BeldeMex
{
    public class BeldeMexManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the instance that woke last is the one other code reaches through this
        /// field.
        /// </summary>
        public static BeldeMexManager Get;

        public MapDataRoot mapDataRoot = null; //当前地图数据

        /// <summary>
        /// Bundled map table keyed by ID as a string, filled once by the parameterless LoadMapData.
        /// </summary>
        private Dictionary<string, MapData> mapAllData = null;

        /// <summary>
        /// Castle tile IDs as strings, filled by LoadBase before the first map request; null until
        /// then.
        /// </summary>
        public List<string> baseList = null;

        //所有的玩家土地数据
        private Dictionary<string, List<SHChunk>> allPlayersChunks = new Dictionary<string, List<SHChunk>>();

        // Key为土地ID
        private Dictionary<string, ChunkData> allChunks = new Dictionary<string, ChunkData>();

        //当前显示的区域字典
        private Dictionary<string, SHChunk> showChunks = new Dictionary<string, SHChunk>();

        //玩家旗帜数据
        private Dictionary<string, int> allPlayerFlag = new Dictionary<string, int>();

        /// <summary>
        /// Colour suffix counter for other players' flags. AddNewFlag advances it before use and
        /// wraps 9 back to 2, so successive new players get suffixes 3, 4, 5, 6, 7, 8, 2, 3 and so
        /// on, while the local player gets 1.
        /// </summary>
        private int findex = 2;

        //正在攻击各土地的玩家
        private Dictionary<string, List<string>> AttackList = new Dictionary<string, List<string>>();

        /// <summary>
        /// Version record whose catalog, module and prop fields decide which of the three bundles
        /// LoadAssetBundle downloads again.
        /// </summary>
        static readonly string Uri_Ver = "https://assets.game-host.example/BeldeMexGame/ModuleVer.json"; //素材地址

        #region 素材库

        //获取素材目录json数据
        private Dictionary<int, Dictionary<int, CatalogData>> CatalogData;

        //素材-土地
        private AssetBundle Modules;

        //道具目录
        private Dictionary<int, Dictionary<int, PropData>> PropCatalogData;

        /// <summary>
        /// Bundle that prop sprites are read from by name; it stays loaded until ABGC unloads it.
        /// </summary>
        private AssetBundle Props;

        #endregion

        /// <summary>
        /// Activated when a startup request or bundle stage gives up; the startup chain stops at
        /// that point.
        /// </summary>
        public GameObject ErroHint;

        /// <summary>
        /// Parent transform for the tile views cloned in DisMapData.
        /// </summary>
        public Transform Map;

        /// <summary>
        /// Tile prefab taken from the module bundle; it carries an SHChunk before DisMapData clones
        /// it.
        /// </summary>
        private GameObject Chunk;

        /// <summary>
        /// Set from the map response's tip field and static, so it survives a scene reload; while
        /// true, LoadMap and the url overload of LoadMapData show the regenerated-land tip after
        /// loading.
        /// </summary>
        public static bool isRebirth;

        private void Awake()
        {
            // Registered in Awake, ahead of the Start calls, so other managers can use Get from
            // their own Start.
            Get = this;
        }

        #region 初始化

        /// <summary>
        /// Order matters here: selfID must be set before the chain reaches LoadMap and AddNewFlag,
        /// and OnLoad shows the overlay that StartGame later hides. The chain runs LoadAssetBundle,
        /// LoadPlayerData, LoadBase, LoadMap and StartGame, each started by the previous step's
        /// callback.
        /// </summary>
        private void Start()
        {
            // 初始化 地图数据
            LoadMapData();

            // Applies the saved mute state and volume before play starts.
            InitMusic();

            selfID = Data.loginData.data.account;

            OnLoad();

            // Bundle sync moves the Plan bar from 0.2 to 0.8, and LoadMap takes it to 1.
            StartCoroutine(LoadAssetBundle(LoadPlayerData));
            // Starts the embedded browser's page load in parallel with the bundle sync.
            InitBrowser();

            // Heartbeat runs for the life of this object; Unity stops the coroutine when the
            // object is destroyed.
            StartCoroutine(BeldeMexHb());
        }

        private void OnDestroy()
        {
            // Runs when the scene object goes away, including on the scene reload offered by
            // LossArea.
            ABGC();
        }

        #endregion

        #region 地图数据读取

        //读取所有地图数据
        private void LoadMapData()
        {
            // Builds the lookup from a TextAsset named MapData in Resources; when an ID appears
            // twice the first entry is kept and the repeat is only logged.
            mapAllData = new Dictionary<string, MapData>();

            var res = Resources.Load<TextAsset>("MapData");
            MapRoot mapRoot = JsonUtility.FromJson<MapRoot>(res.ToString());

            foreach (var t in mapRoot.datas)
            {
                if (!mapAllData.ContainsKey(t.ID.ToString()))
                    mapAllData.Add(t.ID.ToString(), t);
                else
                    Debug.Log("重复的ID：" + t.ID);
            }
        }


        public MapData GetMapData(string id)
        {
            // Unknown IDs log and return null, so callers must check the result.
            if (mapAllData.ContainsKey(id))
                return mapAllData[id];
            Debug.Log("Null MapID:" + id);
            return null;
        }

        #endregion

        #region 素材Ab包读取

        /// <summary>
        /// 检测版本，更新素材库，重入游戏
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadAssetBundle(Action action = null)
        {
            // Syncs three bundles in order (catalog, module, props), each in its own retry loop. A
            // bundle is downloaded again only when its file is missing or its server version
            // string differs from the saved one, then it is loaded. A load that throws deletes the
            // file, so the next pass has to download it again. A failed version request, or a
            // stage that runs out of attempts, shows ErroHint and ends without calling action.
            string Platform = "PC/";
            #region 1.加载路径声明以及请求读取素材库版本

            //存储素材版本的文件
            var Path_Ver = Path.Combine(Application.persistentDataPath, "ModuleVer.json");

            //获取目录的本地地址
            var Path_Catalog = Path.Combine(Application.persistentDataPath, Path.Combine("BeldeMex", "catalog.ab"));

            //获取素材的本地地址（土地+道具）
            var Path_Module = Path.Combine(Application.persistentDataPath, Path.Combine("BeldeMex", "module.ab"));

            //道具资源包的本地地址
            var Path_Prop = Path.Combine(Application.persistentDataPath, Path.Combine("BeldeMex", "props.ab"));


            //从服务器获取的版本
            var request = UnityWebRequest.Get(Uri_Ver);
            // The version request gates everything below, since each stage reads its download
            // address and version from this reply.
            yield return request.SendWebRequest();

            // First progress step; DOTween animates the fill over 0.2 seconds and the wait below
            // lets it finish.
            Plan.DOFillAmount(0.2f, 0.2f);

            yield return new WaitForSeconds(0.2f);

            // If the version cannot be fetched, no bundle is checked or loaded and the store is
            // not initialised. The error hint shows and the map is not loaded.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log(request.error);
                ErroHint?.SetActive(true);
                yield break;
            }
            else
            {
                Debug.Log("服务器获取的版本号：" + request.downloadHandler.text);
                var SeverData = JsonUtility.FromJson<ModuleVerData>(request.downloadHandler.text);

                ModuleVerData LocalData;
                // A missing or unreadable local record is replaced with a fresh ModuleVerData
                // rather than stopping the sync.
                if (File.Exists(Path_Ver))
                    try
                    {
                        var temp = File.ReadAllText(Path_Ver);
                        LocalData = JsonUtility.FromJson<ModuleVerData>(temp);
                    }
                    catch (Exception)
                    {
                        LocalData = new ModuleVerData {catalog = "", module = "", prop = ""};
                    }
                else
                    LocalData = new ModuleVerData {catalog = "", module = "", prop = ""};

                #endregion

                #region 2.创建资源包存储文件夹

                // Bundle files live in a BeldeMex subfolder of persistentDataPath, which must
                // exist before FileStream writes into it.
                if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "BeldeMex")))
                    Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "BeldeMex"));

                #endregion

                #region **更新加载目录数据

                // _load counts attempts for the current stage, and a failure adds one more on top
                // of the increment at the loop head. Trace: five straight failures leave _load at
                // 2, 4, 6, 8 and 10, and the loop ends. Success on the fifth attempt leaves it at
                // 9, below the limit checked after the loop.
                var _load = 0;
                // Props whose Shop field is non-zero, handed to the store only after the prop
                // stage has run.
                var stores = new List<PropData>();
                while (_load < 10)
                {
                    _load += 1;

                    // Download only when the file is missing or the server's catalog version
                    // differs from the saved one.
                    if (!File.Exists(Path_Catalog) || !SeverData.catalog.Equals(LocalData.catalog)) //有新的目录更新
                    {
                        Debug.Log("有新的目录更新");
                        var getCatalog = new WWW(SeverData.uri_catalog + Platform + "catalog.ab");
                        yield return getCatalog;

                        // A download error skips the write and retries, leaving any older catalog
                        // file in place.
                        if (!string.IsNullOrEmpty(getCatalog.error))
                        {
                            Debug.Log(getCatalog.error);
                            _load += 1;
                            continue;
                        }

                        // The old file is deleted first, then FileMode.Create writes the
                        // downloaded bytes in full.
                        if (File.Exists(Path_Catalog))
                            File.Delete(Path_Catalog);

                        //写入本地
                        var bytes = getCatalog.bytes;
                        var stream = new FileStream(Path_Catalog, FileMode.Create);
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }

                    // Any exception while loading or parsing deletes the file, so the existence
                    // check forces a new download on the next pass. A null bundle or a missing
                    // text asset also ends up here, through the NullReferenceException it raises
                    // on use.
                    try
                    {
                        Debug.Log("加载目录资源");
                        var CatalogAB = AssetBundle.LoadFromFile(Path_Catalog);
                        var catalogText = CatalogAB.LoadAsset<TextAsset>("catalogdata").ToString();
                        var propCatalogText = CatalogAB.LoadAsset<TextAsset>("propcatalog").ToString();
                        var propCatalog = JsonUtility.FromJson<PropCatalogJson>(propCatalogText);
                        var catalog = JsonUtility.FromJson<CatalogJson>(catalogText);

                        {
                            // Both lookups are rebuilt from scratch on each successful parse. The
                            // outer key is Type and the inner key is ID, and for a repeated Type
                            // and ID pair the first entry is kept.
                            CatalogData = new Dictionary<int, Dictionary<int, CatalogData>>();
                            foreach (var _d in catalog.data)
                            {
                                if (!CatalogData.ContainsKey(_d.Type))
                                    CatalogData.Add(_d.Type, new Dictionary<int, CatalogData>());


                                if (!CatalogData[_d.Type].ContainsKey(_d.ID)) CatalogData[_d.Type].Add(_d.ID, _d);
                            }
                        }

                        {
                            this.PropCatalogData = new Dictionary<int, Dictionary<int, PropData>>();
                            foreach (var _d in propCatalog.data)
                            {
                                if (!this.PropCatalogData.ContainsKey(_d.Type))
                                    this.PropCatalogData.Add(_d.Type, new Dictionary<int, PropData>());


                                if (!this.PropCatalogData[_d.Type].ContainsKey(_d.ID))
                                    this.PropCatalogData[_d.Type].Add(_d.ID, _d);

                                // Shop entries are gathered while the prop catalog is parsed, so
                                // the store list follows the catalog version just loaded.
                                if (_d.Shop != 0) stores.Add(_d);
                            }
                        }

                        // The text has already been turned into dictionaries, so the catalog
                        // bundle and its assets are released at once.
                        CatalogAB.Unload(true);
                    }
                    catch (Exception)
                    {
                        File.Delete(Path_Catalog);
                        _load += 1;
                        continue;
                    }

                    // The saved catalog version advances only after a successful load, so a run
                    // that gives up here downloads again next time.
                    LocalData.catalog = SeverData.catalog;
                    break;
                }

                // Only a stage that used up its attempts reaches 10; a success leaves at most 9,
                // as traced above.
                if (_load >= 10)
                {
                    ErroHint?.SetActive(true);
                    yield break;
                }

                #endregion

                Plan.DOFillAmount(0.4f, 0.2f);

                yield return new WaitForSeconds(0.2f);
                #region **获取土地数据

                _load = 0;
                while (_load < 10)
                {
                    _load += 1;

                    // Same rule as the catalog: download when the file is missing or the module
                    // version has changed.
                    if (!File.Exists(Path_Module) || !SeverData.module.Equals(LocalData.module)) //有新的素材更新
                    {
                        Debug.Log("有新的素材更新");
                        var getModule = new WWW(SeverData.uri_module + Platform + "module.ab");
                        yield return getModule;

                        if (!string.IsNullOrEmpty(getModule.error))
                        {
                            Debug.Log(getModule.error);
                            _load += 1;
                            continue;
                        }

                        if (File.Exists(Path_Module))
                            File.Delete(Path_Module);

                        //写入本地
                        var bytes = getModule.bytes;
                        var stream = new FileStream(Path_Module, FileMode.Create);
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }

                    try
                    {
                        //加载素材数据
                        Modules = AssetBundle.LoadFromFile(Path_Module);
                        // Modules stays loaded for GetModule and GetShow. The chunk prefab taken
                        // from it gains an SHChunk if it lacks one, because DisMapData reads that
                        // component from each clone.
                        Chunk = Modules.LoadAsset<GameObject>("chunk");
                        if (Chunk.GetComponent<SHChunk>() == null)
                            Chunk.AddComponent<SHChunk>();
                    }
                    catch (Exception)
                    {
                        // Deleting the file makes the existence check fail, which forces a fresh
                        // download on the next pass.
                        File.Delete(Path_Module);
                        _load += 1;
                        continue;
                    }

                    LocalData.module = SeverData.module;
                    break;
                }

                if (_load >= 10)
                {
                    ErroHint?.SetActive(true);
                    yield break;
                }

                #endregion

                Plan.DOFillAmount(0.6f, 0.2f);

                yield return new WaitForSeconds(0.2f);
                #region **获取道具数据

                _load = 0;
                while (_load < 10)
                {
                    _load += 1;
                    // Same download rule for the prop bundle and its version.
                    if (!File.Exists(Path_Prop) || !SeverData.prop.Equals(LocalData.prop)) //有新的道具更新
                    {
                        Debug.Log("有新的道具更新");
                        var getProp = new WWW(SeverData.uri_prop + Platform + "props.ab");
                        yield return getProp;

                        if (!string.IsNullOrEmpty(getProp.error))
                        {
                            Debug.Log(getProp.error);
                            _load += 1;
                            continue;
                        }

                        if (File.Exists(Path_Prop))
                            File.Delete(Path_Prop);

                        //写入本地
                        var bytes = getProp.bytes;
                        var stream = new FileStream(Path_Prop, FileMode.Create);
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }

                    try
                    {
                        //加载素材数据
                        Props = AssetBundle.LoadFromFile(Path_Prop);
                        // A corrupt or partial file loads as null without throwing.
                        if (Props == null) throw new InvalidDataException(Path_Prop);
                    }
                    catch (Exception)
                    {
                        File.Delete(Path_Prop);
                        _load += 1;
                        continue;
                    }

                    // Marked current only after the bundle loaded without error; if the stage
                    // gives up, the old prop version stays in the record.
                    LocalData.prop = SeverData.prop;
                    break;
                }

                #endregion

                // 写入本地文件
                File.WriteAllText(Path_Ver, JsonUtility.ToJson(LocalData));
                Debug.Log("素材更新完毕");

                // Only the prop stage can fail at this point, since earlier stages return on
                // failure. The record written just above keeps the new catalog and module
                // versions, while the prop version stays old, so the next run downloads props
                // again.
                if (_load >= 10)
                {
                    ErroHint?.SetActive(true);
                    yield break;
                }

                Plan.DOFillAmount(0.8f, 1f);

                yield return new WaitForSeconds(1f);
                // The store receives the shop props only after all three bundles have loaded.
                SHStoreManager.Get.StoreInit(stores);
            }

            // Reached only on the success path; each failure above leaves with yield break.
            action?.Invoke();
        }

        /// <summary>
        /// 获取道具数据
        /// </summary>
        /// <returns></returns>
        public PropData GetProp(int type, int id)
        {
            // Null when either the type or the ID is unknown.
            if (PropCatalogData.ContainsKey(type) && PropCatalogData[type].ContainsKey(id))
                return PropCatalogData[type][id];

            return null;
        }

        /// <summary>
        /// 获取道具图片
        /// </summary>
        /// <param name="AbName"></param>
        /// <returns></returns>
        public Sprite GetPropImage(string AbName)
        {
            // Loads by asset name from the prop bundle, which LoadAssetBundle must have loaded
            // first.
            return Props.LoadAsset<Sprite>(AbName);
        }

        public PropData GetBuffData(string ID)
        {
            // The first character is the type and the rest is the ID: "312" gives type 3 and ID
            // 12. Only single-digit types fit this format, and int.Parse throws on non-digits or
            // on an ID with nothing after the first character.
            var Type = int.Parse(ID[0].ToString());
            var id = int.Parse(ID.Remove(0, 1));
            return GetProp(Type, id);
        }

        //获取模块（GameObject）
        private GameObject GetModule(Catalog catalog, int id)
        {
            // Callers must pass an ID that exists under the type: the inner indexer throws
            // KeyNotFoundException for an unknown one. Null comes back only when the type itself
            // is absent.
            var CatalogKey = (int) catalog;
            CatalogData catalogData = null;
            if (this.CatalogData.ContainsKey(CatalogKey))
                catalogData = this.CatalogData[CatalogKey][id];

            if (catalogData != null)
            {
                return Modules.LoadAsset<GameObject>(catalogData.AbName);
            }

            return null;
        }

        /// <summary>
        /// 获取预制体
        /// </summary>
        /// <param name="catalog"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public GameObject GetPrefabs(Catalog catalog, int id)
        {
            // The bundle prefab is passed to the pool, which hands back the object to place; on an
            // unknown type the failure is logged and null is returned.
            var obj = GetModule(catalog, id);
            if (obj != null) 
                obj = SHPoolManager.Get.GetObject(obj);
            if (obj == null)
                Debug.Log("获取预制体失败");
            return obj;
        }

        public string GetExplain(Catalog catalog, int id)
        {
            // Same lookup rule as GetModule; an unknown type yields the text NUL rather than null.
            var CatalogKey = (int) catalog;
            CatalogData catalogData = null;
            if (this.CatalogData.ContainsKey(CatalogKey))
                catalogData = this.CatalogData[CatalogKey][id];

            if (catalogData != null)
            {
                return catalogData.Explain;
            }

            return "NUL";
        }

        /// <summary>
        /// 获取展示图
        /// </summary>
        /// <param name="catalog"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public Sprite GetShow(Catalog catalog, int id)
        {
            // Same lookup rule as GetModule; the sprite name is AbName plus _icon, so an entry
            // named tree needs an asset tree_icon in the module bundle.
            var CatalogKey = (int) catalog;
            CatalogData catalogData = null;
            if (this.CatalogData.ContainsKey(CatalogKey))
                catalogData = this.CatalogData[CatalogKey][id];

            if (catalogData != null)
            {
                var abName = catalogData.AbName + "_icon";
                var sp = Modules.LoadAsset<Sprite>(abName);
                if (sp == null)
                {
                    // On a miss, every asset name in the module bundle is logged, which loads all
                    // of those assets.
                    foreach (var asset in Modules.LoadAllAssets()) 
                        Debug.Log(asset.name);

                    Debug.Log("不包含：" + abName);
                }

                return sp;
            }

            return null;
        }


        //释放资源
        private void ABGC()
        {
            // Unload(true) also destroys the assets loaded from these bundles, so prefabs and
            // sprites taken from them cannot be used after this runs.
            if (Modules != null)
                Modules.Unload(true);
            if (Props != null)
                Props.Unload(true);
        }

        #endregion

        #region 玩家数据

        /// <summary>
        /// 获取玩家城堡
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadBase(Action action = null)
        {
            // Fetches the castle tile IDs; the list is rebuilt rather than appended, and the
            // callback runs only on success, 0.2 seconds after the list is filled.
            var request = UnityWebRequest.Get(Constants.Uri_Base);
            yield return request.SendWebRequest();
            // Without the base list no tile can be read: the error hint shows and the map is not
            // loaded.
            if (request.isNetworkError || request.isHttpError)
            {
                ErroHint?.SetActive(true);
                yield break;
            }

            var bases = JsonUtility.FromJson<CoordinateData>(request.downloadHandler.text);
            baseList = new List<string>();
            // IDs are stored as strings, the same key type used for tiles elsewhere in this class.
            foreach (var id in bases.data) baseList.Add(id.ToString());

            yield return new WaitForSeconds(0.2f);
            action?.Invoke();
        }

        #endregion

        #region 玩家数据读取与地图展示

        private void LoadPlayerData()
        {
            // LoadMap starts only after the castle list is in, and receives StartGame as its
            // callback.
            StartCoroutine(LoadBase(() =>
            {
                //加载地图数据
                StartCoroutine(LoadMap(StartGame));
            }));
        }

        private void StartGame()
        {
            // PlayerInitPos was set by LoadMap from the server's focus point.
            SHPlayerManager.Get.SetPos(PlayerInitPos);

            // Play resumes only when the reward view calls back: OnLoad(false) hides the overlay
            // and, through IsGame, clears SHChunk.IsStop.
            SHReward.Get.ShowReward(() => { OnLoad(false); }); //展示奖励

            UnityUISingleton<SelfDataManager>.Instance.GetEnergy();

            UnityUISingleton<SHSystemMessage>.Instance.GetOfflineMsg();
        }

        /// <summary>
        /// 更新地图
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void PlayerMove(int x, int y, Action action = null)
        {
            // Shows the map overlay and pauses play; LoadNewMap clears it on both its error and
            // success paths, but not when the server answers with a code.
            OnMapLoad();

            StartCoroutine(LoadNewMap(x, y, action));
        }

        #region 地图加载

        // 首次登录，向服务器拿数据
        IEnumerator LoadMap(Action action = null)
        {
            // Posts the account. The reply is either plain JSON carrying a code field or an
            // LZMA-compressed map. An HTTP error still fills the bar and starts the game. A code
            // reply goes to WebCodeJudge and leaves the callback unrun, so the loading overlay
            // stays up.
            WWWForm form = new WWWForm();
            form.AddField("account", selfID);

            UnityWebRequest postData = UnityWebRequest.Post(Constants.base_url + Constants.MapInit, form);
            //with form data
            Debug.Log(postData.url + "?" + selfID);
            yield return postData.SendWebRequest();
            if (postData.isHttpError || postData.isNetworkError)
            {
                Debug.LogError(postData.error + "          " + postData.url);
                Plan.DOFillAmount(1f, 1f);

                yield return new WaitForSeconds(1f);
                action?.Invoke();

                if (isRebirth)
                {
                    UnityUISingleton<SHTipManager>.Instance.Show();
                    UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", $"已经为您重新生成土地");
                    UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, null, true,
                        UnityUISingleton<SHTipManager>.Instance.Close);
                }
            }
            else
            {
                Debug.Log("地图数据：" + postData.downloadHandler.text);

                // A body containing the text code is treated as an error reply and is not
                // decompressed.
                if (postData.downloadHandler.text.Contains("code"))
                {
                    var code = int.Parse(JsonMapper.ToObject(postData.downloadHandler.text)["code"].ToJson());
                    Debug.Log(code);
                    SHPhotonGameManager.Instance.WebCodeJudge(code);
                }
                else
                {
                    // The decompressed text is read twice: with LitJson for the scalar fields and
                    // with JsonUtility for the typed map root.
                    var mapText = Tools.unlzma(postData.downloadHandler.data);
                    Debug.Log("地图数据：" + mapText);

                    var mapJson = JsonMapper.ToObject(mapText);
                    //前期准备
                    MyChunkCount = int.Parse(mapJson["block"].ToJson());
                    Debug.Log("土地数量：" + MyChunkCount);

                    // 是否是重生
                    isRebirth = bool.Parse(mapJson["tip"].ToJson()); //重生标志位

                    base_id = int.Parse(mapJson["base_id"].ToJson()); //城堡ID
                    // Builds the tile views now, a second before the callback starts the game.
                    DisMapData(JsonUtility.FromJson<MapDataRoot>(mapText)); //读取地图
                    //地图大小
                    PlayerInitPos = new Vector3(float.Parse(mapJson["focus"][0].ToJson()) / 100f, 10, //10米高空
                        float.Parse(mapJson["focus"][1].ToJson()) / 100f);

                    // focus is divided by 100 above, so a focus of [1250, 300] puts the player at
                    // (12.5, 10, 3). row gives the grid counts that are passed to
                    // SHPlayerManager.InitMaxMinXY.
                    XCount = int.Parse(mapJson["row"][0].ToJson());
                    YCount = int.Parse(mapJson["row"][1].ToJson());
                    SHPlayerManager.Get.InitMaxMinXY(XCount, YCount);

                    Plan.DOFillAmount(1f, 1f);

                    yield return new WaitForSeconds(1f);
                    action?.Invoke();

                    if (isRebirth)
                    {
                        UnityUISingleton<SHTipManager>.Instance.Show();
                        UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", $"已经为您重新生成土地");
                        UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, null, true,
                            UnityUISingleton<SHTipManager>.Instance.Close);
                    }
                }
            }
        }

        /// <summary>
        /// 请求地图数据并加载
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        IEnumerator LoadMapData(string url, Action<bool, MapDataRoot> action, Action action1 = null)
        {
            // Only the success path runs callbacks: action gets true and the parsed root at once,
            // and action1 runs a second later, once the bar has filled. A failed request only
            // logs.
            UnityWebRequest postData = UnityWebRequest.Get(url);
            Debug.Log(url + "  " + postData.url);

            yield return postData.SendWebRequest();

            if (postData.isHttpError || postData.isNetworkError)
            {
                Debug.LogError(postData.error);
            }
            else
            {
                //解压
                var mapText = Tools.unlzma(postData.downloadHandler.data);
                Debug.Log("地图数据：" + mapText);

                var datas = JsonUtility.FromJson<MapDataRoot>(mapText);

                action?.Invoke(true, datas);

                Plan.DOFillAmount(1f, 1f);

                yield return new WaitForSeconds(1f);
                action1?.Invoke();

                if (isRebirth)
                {
                    UnityUISingleton<SHTipManager>.Instance.Show();
                    UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", $"已经为您重新生成土地");
                    UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, null, true,
                        UnityUISingleton<SHTipManager>.Instance.Close);
                }
            }
        }

        /// <summary>
        /// 发送移动数据
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadNewMap(int x, int y, Action action = null)
        {
            // 发送移动消息
            WWWForm form = new WWWForm();
            // Reports the new position and loads the tiles around it. A failed request still
            // clears the overlay and runs action, but a code reply does neither.
            form.AddField("x", x);
            form.AddField("y", y);
            form.AddField("account", Data.loginData.data.account);

            UnityWebRequest postData = UnityWebRequest.Post(Constants.base_url + Constants.MapMove, form);

            // The form bytes are decoded only to log the sent fields next to the URL.
            byte[] postBytes = form.data;
            string postContent = Encoding.UTF8.GetString(postBytes, 0, postBytes.Length);

            Debug.Log(postData.url + "?" + postContent);

            yield return postData.SendWebRequest();
            if (postData.isHttpError || postData.isNetworkError)
            {
                Debug.LogError(postData.error);
                yield return new WaitForSeconds(1f);
                OnMapLoad(false);
                action?.Invoke();
            }
            else
            {
                Debug.Log("地图数据：" + postData.downloadHandler.text);

                // Same code-reply check as LoadMap.
                if (postData.downloadHandler.text.Contains("code"))
                {
                    var code = int.Parse(JsonMapper.ToObject(postData.downloadHandler.text)["code"].ToJson());
                    Debug.Log(code);
                    SHPhotonGameManager.Instance.WebCodeJudge(code);
                }
                else
                {
                    //解压
                    var mapText = Tools.unlzma(postData.downloadHandler.data);
                    Debug.Log("地图数据：" + mapText);

                    var datas = JsonUtility.FromJson<MapDataRoot>(mapText);

                    // Replaces the whole shown map with the tiles in this response.
                    DisMapData(datas);

                    yield return new WaitForSeconds(1f);
                    OnMapLoad(false);
                    action?.Invoke();
                }
            }
        }

        /// <summary>
        /// 请求地图数据并加载
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        IEnumerator LoadNewMapData(string url, Action action = null)
        {
            // GET variant for a prepared URL; a failed request only logs and leaves any map
            // overlay up.
            UnityWebRequest postData = UnityWebRequest.Get(url);
            yield return postData.SendWebRequest();
            if (postData.isHttpError || postData.isNetworkError)
            {
                Debug.LogError(postData.error);
            }
            else
            {
                //解压
                var mapText = Tools.unlzma(postData.downloadHandler.data);
                Debug.Log("地图数据：" + mapText);

                var datas = JsonUtility.FromJson<MapDataRoot>(mapText);

                DisMapData(datas);

                yield return new WaitForSeconds(1f);
                OnMapLoad(false);

                action?.Invoke();
            }
        }

        /// <summary>
        /// 展示地图
        /// </summary>
        /// <param name="datas"></param>
        private void DisMapData(MapDataRoot datas)
        {
            // Replaces all map state from one response. Tile data and owner lists are rebuilt and
            // flags are assigned per owner. The current views are then recycled and reused in
            // order before new ones are cloned, and leftover views are destroyed. allPlayerFlag is
            // not cleared, so a player keeps the same colour across reloads. Area IDs must be
            // unique within a response, because Dictionary.Add throws on a repeat.
            mapDataRoot = datas;

            // Attack records belong to the previous views, so they are dropped with them.
            AttackList.Clear();

            allChunks.Clear(); // 删掉，保证数据的唯一性

            allPlayersChunks.Clear();

            var ids = new List<string>();

            var storage = new List<SHChunk>(); //仓库用来存放池中数据

            foreach (var area in datas.areas)
            {
                var data = new ChunkData(area);
                allChunks.Add(data.ID, data);
                ids.Add(data.ID);

                AddNewFlag(data.UserID, data.FlagID);
            }

            // Each owner was added to allPlayerFlag in the loop above, so this lookup cannot miss.
            foreach (var d in allChunks) d.Value.SetFlag(allPlayerFlag[d.Value.UserID]);

            // The values are copied before Recycle runs, so the dictionary is not touched while
            // views are reset; each reset view is handed out again below.
            storage.AddRange(showChunks.Values);
            foreach (var s in storage) s.Recycle();
            showChunks.Clear();

            //创建范围
            foreach (var newArea in ids)
            {
                SHChunk chunk;
                // Views are reused in the order they were listed; only when they run out is a new
                // clone made under Map.
                if (storage.Count > 0)
                {
                    chunk = storage[0];
                    storage.RemoveAt(0);
                }
                else
                {
                    chunk = Instantiate(Chunk, Map).transform.GetComponent<SHChunk>();
                }

                showChunks.Add(newArea, chunk);
                var data = GetChunk(newArea);

                chunk.SetData(GetChunk(newArea)); //初始化内容

                // Owner lists hold view objects rather than IDs, so they are built from the views
                // just assigned.
                if (!allPlayersChunks.ContainsKey(data.UserID)) allPlayersChunks.Add(data.UserID, new List<SHChunk>());

                allPlayersChunks[data.UserID].Add(chunk);
            }
            foreach (var s in storage) Destroy(s.gameObject); // tiles the new map does not reuse leave the map

            SHPhotonGameManager.Instance.ChangeView();

            // Reapplies the highlight for ShowUser to the freshly assigned views.
            OpenShowArea();
        }


        private void AddNewFlag(string userid, int FlagID)
        {
            // Adds a flag only for a user not seen before, and an existing entry is kept even if
            // FlagID differs. The flag is the FlagID digits followed by a suffix digit: for FlagID
            // 4, the local player gets 41 and the first other new player gets 43.
            if (!allPlayerFlag.ContainsKey(userid))
            {
                if (userid.Equals(selfID))
                {
                    allPlayerFlag.Add(userid, int.Parse(FlagID + "1")); //白色红旗
                    return;
                }

                findex++;
                if (findex >= 9)
                    findex = 2;
                allPlayerFlag.Add(userid, int.Parse(FlagID + findex.ToString())); //随机颜色
            }
        }

        /// <summary>
        /// 移除玩家占领的区域
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="id"></param>
        private void RemoveUserChunk(string userID, string id)
        {
            // Removes only the first view with that ID and stops; an unknown user is ignored.
            if (allPlayersChunks.ContainsKey(userID))
                for (var i = 0; i < allPlayersChunks[userID].Count; i++)
                {
                    var chunk = allPlayersChunks[userID][i];
                    if (chunk.ID == id)
                    {
                        allPlayersChunks[userID].Remove(chunk);
                        return;
                    }
                }
        }

        private void AddUserChunk(string userId, string id)
        {
            // Adds the shown view for id, which is null when the tile has no view.
            if (!allPlayersChunks.ContainsKey(userId)) allPlayersChunks.Add(userId, new List<SHChunk>());
            allPlayersChunks[userId].Add(GetArea(id));
        }

        private void ChangeUserArea(string newUser, string id)
        {
            // Must run before the ChunkData owner changes, because the previous owner is read from
            // it to take the tile out of that owner's list.
            var data = GetChunk(id);
            if (!string.IsNullOrEmpty(data.UserID)) RemoveUserChunk(data.UserID, id);
            AddUserChunk(newUser, id);
        }

        /// <summary>
        /// 获取到一个玩家所占有的 范围
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<SHChunk> GetAllChunk(string id)
        {
            // Returns the live list, so any change the caller makes alters ownership tracking
            // here.
            if (allPlayersChunks.ContainsKey(id))
                return allPlayersChunks[id];

            return null;
        }

        /// <summary>
        /// 获取地块信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ChunkData GetChunk(string id)
        {
            // Null for a tile that is not in the current map response.
            if (allChunks.ContainsKey(id))
                return allChunks[id];

            return null;
        }

        public SHChunk GetArea(string id)
        {
            // Views exist only for tiles in the current response.
            if (showChunks.ContainsKey(id))
                return showChunks[id];
            return null;
        }

        public void UpdateArea(ChunkData chunk)
        {
            // A shown view is reset and redrawn with the new data. The owner must already have a
            // flag, because allPlayerFlag is indexed directly. Data for an ID that is not on the
            // map is not added.
            var area = GetArea(chunk.ID);
            if (area != null)
            {
                area.Recycle();
                chunk.SetFlag(allPlayerFlag[chunk.UserID]);
                area.SetData(chunk);
            }

            if (allChunks.ContainsKey(chunk.ID)) allChunks[chunk.ID] = chunk;
        }

        /// <summary>
        /// 获取地图上所有的玩家
        /// </summary>
        /// <returns></returns>
        public List<string> GetPlayer()
        {
            // Owners whose lists have emptied are still returned, since keys leave
            // allPlayersChunks only when DisMapData clears it.
            var players = new List<string>();
            foreach (var user in allPlayersChunks.Keys) players.Add(user);

            return players;
        }

        /// <summary>
        /// 获取当前地域周围的几个数据
        /// </summary>
        /// <param name="id">当前地域ID</param>
        /// <param name="number">间隔个数</param>
        /// <returns></returns>
        public List<string[]> GetAroundIDS(string id, int number)
        {
            // One array per direction, 0 to 5 in the order JudgeArea lists, each holding up to
            // number IDs walking outward. id must name a tile on the current map, since its data
            // is used without a null check.
            var result = new List<string[]>();
            var chunk = GetChunk(id);

            for (var i = 0; i < 6; i++) result.Add(AroundIDS(chunk, i, number));

            return result;
        }

        /// <summary>
        /// InArea 的数组形式
        /// </summary>
        /// <param name="chunk"></param>
        /// <param name="index"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        private string[] AroundIDS(ChunkData chunk, int index, int number)
        {
            // The walk stops at the first tile not on the map (its edge, or off screen): a line
            // there is shorter than number.
            var aroundIds = new List<string>();
            // For example, number 3 toward direction 0 from a tile with only two tiles beyond it
            // gives those two IDs, nearest first.
            for (var tempData = GetChunk(chunk.AroundID(index)); tempData != null && aroundIds.Count < number; tempData = GetChunk(tempData.AroundID(index)))
                aroundIds.Add(tempData.ID);

            return aroundIds.ToArray();
        }

        #endregion

        #endregion

        #region 开发位置

        /// <summary>
        /// Start point set by LoadMap; ReInitPos sends the player back here.
        /// </summary>
        public Vector3 PlayerInitPos;

        /// <summary>
        /// Grid counts from the map response's row field.
        /// </summary>
        public int XCount;
        public int YCount;

        /// <summary>
        /// 设置玩家初始位置
        /// </summary>
        /// <param name="pos"></param>
        public void SetInitPos(Vector3 pos)
        {
            // Also sets the tile count to one, replacing the value from the map response.
            PlayerInitPos = pos;

            MyChunkCount = 1;
        }

        public void ReInitPos()
        {
            SHPlayerManager.Get.SetPos(PlayerInitPos);
            SHPlayerManager.Get.ChangePos();
        }

        #endregion

        #region 范围解锁检测

        /// <summary>
        /// Account of the local player, set in Start; LoadMap sends it, and JudgeArea and
        /// AddNewFlag compare owners against it.
        /// </summary>
        public string selfID;

        /// <summary>
        /// 检测是否有土地的点击判定
        /// </summary>
        /// <param name="id"></param>
        public void SelectArea(string id)
        {
            // Hides the previous Show panel before choosing the dialogue for the clicked tile.
            AudioController.Instance.PlaySound(ClickClip);

            Show.SetActive(false);

            // Codes 0, 1 and 2 from JudgeArea select the dialogue. Any other value only hides Show.
            var code = JudgeArea(id);

            switch (code)
            {
                case 0: //点击到的是自己的土地
                    showt.text = "点击选择了一个自己的区域";
                    ChunkClickDialogue.Instance.ShowMy(id);
                    break;
                case 1: //邻近位置
                    showt.text = "点击选择了一个可开发的区域";
                    ChunkClickDialogue.Instance.Show(id);
                    break;
                case 2: //没关系
                    showt.text = "点击选择了一个不接壤的区域";
                    ChunkClickDialogue.Instance.ShowOther(id);
                    break;
            }
        }


        /// <summary>
        /// 检测区域
        /// </summary>
        /// <param name="id"></param>
        /// <returns>0.自己的土地 1.邻近自己的土地 2.其他</returns>
        public int JudgeArea(string id)
        {
            // Returns 0 for an own tile and 1 when any of the six neighbours belongs to this
            // player. Otherwise it returns 2, which includes IDs that are not on the map.
            var chunk = GetChunk(id);
            if (chunk != null)
            {
                //是自己的
                if (chunk.UserID.Equals(selfID)) return 0;
                //0.右 1.右上 2.左上 3.左 4,左下 5.右下
                for (var ways = 0; ways < 6; ways++)
                {
                    // Neighbours off the current map come back null and are skipped.
                    var tempChunk = GetChunk(chunk.AroundID(ways));
                    if (tempChunk != null)
                        if (tempChunk.UserID.Equals(selfID))
                            return 1;
                }
            }

            return 2;
        }

        #endregion

        #region 回调更新关键数据

        /// <summary>
        /// 领取土地
        /// </summary>
        /// <param name="id"></param>
        /// <param name="UserID"></param>
        public void AcquireArea(string id, string UserID)
        {
            // Only tiles with a view are handled, and other IDs are ignored. The view drops its
            // buffs and is reset, and the old owner loses the tile. HP starts at 200 of 200, and
            // the new owner's flag is set before the view is redrawn.
            if (showChunks.ContainsKey(id))
            {
                showChunks[id].RecycleBuff();
                showChunks[id].Recycle();

                // 设置土地所属啊
                var data = GetChunk(id); // 当前土地数据
                // Runs before SetUser so the old owner can still be read from the data.
                ChangeUserArea(UserID, id); // 转移土地归属权
                data.HP = 200;
                data.PresentHP = 200;
                // Gives a first-time owner a flag, so the lookup on the next line cannot miss.
                AddNewFlag(UserID, data.FlagMID);
                data.SetUser(UserID, allPlayerFlag[UserID]);

                showChunks[id].SetData(data);

                // For the local player, the first tile taken after the castle start removes the
                // castle view from the list, resets the count and clears base_id. Example: with
                // base_id 5 and count 1, the count goes to 0 and then to 1 below.
                if (UserID == Data.loginData.data.account)
                {
                    if (base_id != -1)
                    {
                        foreach (var chunk in allPlayersChunks[Data.loginData.data.account])
                            if (chunk.showData.IsBase)
                            {
                                chunk.UpdateBase();
                                // Removing inside the foreach is followed at once by break, so the
                                // enumerator never moves on after the change.
                                allPlayersChunks[Data.loginData.data.account].Remove(chunk);
                                break;
                            }

                        MyChunkCount = 0;
                        base_id = -1;
                    }

                    MyChunkCount++;
                    Debug.Log("土地数量：" + MyChunkCount);
                }
            }
        }

        public void SetAreaPresentHP(string id, int hp)
        {
            // Tiles without a view are skipped.
            if (showChunks.ContainsKey(id))
            {
                // 当前状态为TBale 则CurrentHP=PresentHP
                showChunks[id].SetPresentHP(hp);
            }
        }

        public void AttackArea(string id, string UserID, bool value)
        {
            // Only tiles with a view record attackers. Each true call adds the user once more, and
            // each false call removes one occurrence, dropping the entry when its list is empty.
            if (showChunks.ContainsKey(id))
            {
                showChunks[id].AttackState(value, UserID);
                if (value)
                {
                    Debug.Log(id + "    " + UserID + "    " + value.ToString());
                    if (!AttackList.ContainsKey(id)) AttackList.Add(id, new List<string>());

                    AttackList[id].Add(UserID);
                }
                else
                {
                    Debug.Log(id + "----" + UserID + "----" + value.ToString());
                    if (AttackList.ContainsKey(id))
                        if (AttackList[id].Contains(UserID))
                        {
                            AttackList[id].Remove(UserID);
                            if (AttackList[id].Count <= 0) AttackList.Remove(id);
                        }
                }
            }
        }

        /// <summary>
        /// -1 until the map response sets it; LossArea counts down only while it is above zero.
        /// </summary>
        public static int MyChunkCount = -1;
        /// <summary>
        /// Castle tile ID from the map response; -1 before loading and after the player takes a
        /// first tile.
        /// </summary>
        public static int base_id = -1;

        /// <summary>
        /// 自己的土地被侵蚀
        /// </summary>
        /// <param name="chunkid">被占领的土地</param>
        /// <param name="newAccount">新的土地控制者</param>
        public void LossArea(string chunkid, string newAccount)
        {
            // Moves the tile between owner lists but leaves the ChunkData owner as it was. The
            // count drops only while above zero, so further losses after reaching zero change
            // nothing else.
            ChangeUserArea(newAccount, chunkid);

            if (MyChunkCount <= 0) return;
            MyChunkCount--;

            Debug.Log("玩家【" + newAccount + "】占领了你的土地【" + chunkid + "】现在剩余土地：" + MyChunkCount);

            // Reaching zero cancels any item in use and offers two choices: one callback leaves
            // the game room, the other reloads the BeldeMex scene.
            if (MyChunkCount <= 0)
            {
                if (SHBagManager.Get.IsUse) SHBagManager.Get.OnCancelUse(); //未使用中

                UnityUISingleton<SHTipManager>.Instance.Show();
                UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", $"你已经失去所有的土地，需要重生后才可以继续游戏");
                UnityUISingleton<SHTipManager>.Instance.SetTipButtons(true, () =>
                {
                    SHPhotonGameManager.Instance.LeftGameRoom();
                }, true, () => { SceneManager.LoadScene("BeldeMex"); });
            }
        }

        /// <summary>
        /// 获取当前正在攻击目标的玩家
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<string> GetAttackers(string id)
        {
            // Null when nobody is attacking the tile; otherwise the live list.
            if (AttackList.ContainsKey(id))
                return AttackList[id];

            return null;
        }

        #endregion

        #region 获取数据

        /// <summary>
        /// 获取范围介绍
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetAreaExplain(string id)
        {
            // Empty text for an unknown tile; otherwise the AreaLord catalog entry named by the
            // tile's OpenID.
            var e = "";
            var chunk = GetChunk(id);
            if (chunk != null) e = GetExplain(Catalog.AreaLord, chunk.OpenID);

            return e;
        }

        public Sprite GetAreaShow(string id)
        {
            Sprite sp = null;
            var chunk = GetChunk(id);
            if (chunk != null)
            {
                sp = GetShow(Catalog.AreaLord, chunk.OpenID);
                if (sp == null)
                    Debug.Log(id + "不存在的素材");
            }

            return sp;
        }

        public string GetBaseExplain(string id)
        {
            // The text comes from Base entry 0 whatever the tile; the ID only has to exist on the
            // map.
            var e = "";
            var chunk = GetChunk(id);
            {
                if (chunk != null)
                    //俩个base，一个官方，一个是自己玩家的
                    e = GetExplain(Catalog.Base, 0);
            }

            return e;
        }

        public Sprite GetBaseShow(string id)
        {
            // Same rule as GetBaseExplain: Base entry 0 for any tile on the map.
            Sprite sp = null;
            var chunk = GetChunk(id);
            if (chunk != null)
            {
                sp = GetShow(Catalog.Base, 0);
                if (sp == null)
                    Debug.Log(id + "不存在的素材");
            }

            return sp;
        }

        #endregion

        #region 背景音乐控制

        public AudioClip ClickClip;
        public AudioSource bgMusic;

        public Transform audioValue;
        public GameObject btn_Open;
        public GameObject btn_Close;

        /// <summary>
        /// Volume step from 1 to 10, default 6, saved under BgMusic.
        /// </summary>
        private int indexBgMusic = 6;

        public void ShowAudioSet(bool show)
        {
            btn_Open.SetActive(show);
            btn_Close.SetActive(!show);

            audioValue.parent.gameObject.SetActive(show);

            if (show)
                bgMusic.Play();
            else
                bgMusic.Stop();

            // Saved as the text True or False, which InitMusic reads back with bool.Parse.
            PlayerPrefs.SetString("HasMusic", show.ToString());
        }

        private void UpdateBgMusicValue()
        {
            // Step 6 gives a volume of 0.6 and turns on the first child of the first six level
            // markers; the other markers are turned off.
            bgMusic.volume = indexBgMusic / 10f;

            Debug.Log("背景音乐当前音量：" + bgMusic.volume);

            for (var i = 0; i < audioValue.childCount; i++)
            {
                var t = audioValue.GetChild(i);
                if (i < indexBgMusic)
                    t.GetChild(0).gameObject.SetActive(true);
                else
                    t.GetChild(0).gameObject.SetActive(false);
            }

            PlayerPrefs.SetInt("BgMusic", indexBgMusic);
        }

        private void InitMusic()
        {
            // With no saved key, ShowAudioSet is not called, so the buttons and playback keep
            // their scene state.
            if (PlayerPrefs.HasKey("HasMusic")) ShowAudioSet(bool.Parse(PlayerPrefs.GetString("HasMusic")));

            if (PlayerPrefs.HasKey("BgMusic")) indexBgMusic = PlayerPrefs.GetInt("BgMusic");

            UpdateBgMusicValue();
        }

        public void AddVolume()
        {
            // AddVolume and RemoveVolume keep the step within 1 to 10.
            if (indexBgMusic < 10)
            {
                indexBgMusic += 1;
                UpdateBgMusicValue();
            }
        }


        public void RemoveVolume()
        {
            if (indexBgMusic > 1)
            {
                indexBgMusic -= 1;
                UpdateBgMusicValue();
            }
        }

        #endregion

        #region 控制展示

        public GameObject Show;
        public Text showt;

        //当前显示的玩家
        private string ShowUser;


        /// <summary>
        /// 关闭展示
        /// </summary>
        private void CloseShowArea()
        {
            // Turns off the highlight for the previous user and clears ShowUser.
            if (!string.IsNullOrEmpty(ShowUser))
            {
                var chunks = GetAllChunk(ShowUser);
                if (chunks != null)
                    foreach (var c in chunks)
                        c.ShowArea(false);
            }

            ShowUser = "";
        }

        /// <summary>
        /// 开启展示
        /// </summary>
        private void OpenShowArea()
        {
            // Reapplies the highlight; DisMapData also calls this after views are reassigned.
            if (!string.IsNullOrEmpty(ShowUser))
            {
                var chunks = GetAllChunk(ShowUser);
                if (chunks != null)
                    foreach (var c in chunks)
                        c.ShowArea(true);
            }
        }

        /// <summary>
        /// 展示玩家区域
        /// </summary>
        public void ShowPlayerArea(string UserID)
        {
            // Only one player's tiles are highlighted at a time.
            CloseShowArea();

            ShowUser = UserID;

            OpenShowArea();
        }

        #endregion


        public bool _isGame;

        public bool IsGame
        {
            get => _isGame;
            set
            {
                // Play state is mirrored into the static SHChunk.IsStop, so all tiles share the
                // pause.
                _isGame = value;
                SHChunk.IsStop = !value;
                Debug.Log("isgame: " + value.ToString());
            }
        }

        public GameObject MapLoad;

        public GameObject Load;
        public Image Plan;

        public void OnLoad(bool b = true)
        {
            // Showing the loading overlay stops play and resets the progress bar to 0; hiding it
            // resumes play.
            IsGame = !b;

            Load.SetActive(b);

            Plan.fillAmount = 0;
        }

        public void OnMapLoad(bool b = true)
        {
            // The map overlay pauses play while shown, like OnLoad.
            IsGame = !b;
            MapLoad.SetActive(b);
        }

        public bool IsTest;

        #region H5

        private Browser browser;

        public GameObject browserImage;

        public Browser Browser
        {
            get
            {
                // Created on first access if InitBrowser has not run yet.
                if (!browser)
                {
                    InitBrowser();
                }

                return browser;
            }
        }

        private void InitBrowser()
        {
            // Adds a PointerUIGUI component to the RawImage object, finds the Browser under
            // browserImage and starts loading the loading page.
            browserImage.GetComponentInChildren<RawImage>().gameObject.AddComponent<PointerUIGUI>();
            browser = browserImage.GetComponentInChildren<Browser>();
            browser.LoadURL("https://web.game-host.example/static/game/loading.html", true);
        }

        #endregion

        #region 心跳网络请求测试

        public static IEnumerator BeldeMexHb()
        {
            // The form is built once and reused for each request.
            WWWForm form = new WWWForm();
            form.AddField("account", Data.loginData.data.account);
            form.AddField("login_id", Data.BeldeMex_LoginID);

            WWW postData = new WWW(Constants.base_url + Constants.BeldeMexHbUrl, form);
            Debug.Log($"{postData.url}?account={Data.loginData.data.account}&login_id={Data.BeldeMex_LoginID}");

            while (true)
            {
                // Waits for the current request to finish and logs the outcome, then sleeps 300
                // seconds and sends a new request; a failure does not end the loop.
                yield return postData;

                if (!string.IsNullOrEmpty(postData.error))
                {
                    Debug.Log("心跳测试失败：" + postData.error);
                }
                else
                {
                    Debug.Log("心跳测试成功 : " + postData.text);
                }

                yield return new WaitForSeconds(5 * 60);
                postData = new WWW(Constants.base_url + Constants.BeldeMexHbUrl, form);
            }
        }

        #endregion
    }
}
