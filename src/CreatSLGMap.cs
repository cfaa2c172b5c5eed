/*
 * Builds lists of map cells (ID, X, Y), writes them as JSON through JsonUtility, and can place a
 * copy of obj under MapBox at each cell. On Start, UpdateMap converts the entries of mapsv2.json
 * in StreamingAssets into MapData.json. CreatMap instead lays out a staggered grid of columns from
 * Number and exports it to a folder beside Assets. Both paths rebuild Datas from scratch, and the
 * grid path numbers its cells through the shared id counter.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using LitJson;
using UnityEngine;

public class CreatSLGMap : MonoBehaviour
{
    public GameObject obj;
    public Transform MapBox;
    public bool IsCreat;
    public int Number;
    public CreatMap Datas;
    string ExportPath;
    /// <summary>
    /// Next ID handed out by CreatMap(int, int); it is reset to 0 before each grid build.
    /// </summary>
    int id;

    // Start is called before the first frame update
    void Start()
    {
        UpdateMap();
    }


    void UpdateMap()
    {
        Datas = new CreatMap
        {
            datas = new List<CreatMapData>()
        };
        JsonData jsonData = JsonMapper.ToObject(File.ReadAllText(Application.streamingAssetsPath + "/mapsv2.json"));

        for (int i = 0; i < jsonData["data"].Count; i++)
        {
            for (int j = 0; j < jsonData["data"][i].Count; j++)
            {
                // Each entry is a three-number array, and stripping the brackets before splitting
                // on commas yields x, y, id; for example [120,-340,7] becomes ID 7 at X 120, Y
                // -340.
                string[] strings = jsonData["data"][i][j].ToJson().Replace("]", "").Replace("[", "").Split(',');
                Datas.datas.Add(new CreatMapData(int.Parse(strings[2]), int.Parse(strings[0]), int.Parse(strings[1])));

            }
        }

        if (IsCreat)
            foreach (var item in Datas.datas)
            {
                GameObject temp = Instantiate(obj, MapBox);
                // Stored coordinates are hundredths of a world unit, so X 120 is placed at 1.2.
                temp.transform.position = new Vector3((float)item.X / 100, 0, (float)item.Y / 100);

            }

        string content = JsonUtility.ToJson(Datas);
        File.WriteAllText(Application.streamingAssetsPath + "/MapData.json", content);
    }
    void CreatMap()
    {
        ExportPath = Application.dataPath.Replace("Assets", "AssetBundles/MapData");

        if (!Directory.Exists(ExportPath))
        {
            Directory.CreateDirectory(ExportPath);
        }

        Datas = new CreatMap
        {
            datas = new List<CreatMapData>()
        };
        // X is half of Number rounded up, so 5 gives 3. The grid gets 2X columns (the centre, X-1
        // to the right and X to the left), each with 2X cells, so 5 yields 36 cells.
        int X = Number % 2 == 0 ? Number / 2 : Number / 2 + 1;
        UnityEngine.Debug.Log(X);
        id = 0;
        CreatMap(0, 0);
        CreatH(0, 0, X);
        bool isH = true;
        int rightX = 0;
        int leftX = 0;
        for (int i = 0; i < X; i++)
        {
            int columnY;
            // Columns alternate a vertical offset of 50 and 0, starting with 50 for the pair next
            // to the centre, which staggers neighbouring columns.
            if (isH)
            {

                columnY = 50;
            }
            else
            {
                columnY = 0;
            }
            // The right side skips the last step, so it ends one column short of the left.
            if (i != X - 1)
            {
                rightX += 85;
                CreatMap(rightX, columnY);
                CreatH(rightX, columnY, X);
            }

            leftX -= 85;
            CreatMap(leftX, columnY);
            CreatH(leftX, columnY, X);
            isH = !isH;

        }
        UnityEngine.Debug.Log("共计生成数量：" + Datas.datas.Count);
        string content = JsonUtility.ToJson(Datas);
        File.WriteAllText(ExportPath + "/MapData.json", content);
        Process.Start("explorer.exe", ExportPath.Replace("/", "\\"));
        if (IsCreat)
            foreach (var item in Datas.datas)
            {
                GameObject temp = Instantiate(obj, MapBox);
                temp.transform.position = new Vector3((float)item.X / 100, 0, (float)item.Y / 100);

            }
    }

    /// <summary>
    /// Adds num cells above the cell at (x, y) and num-1 cells below it, 100 apart; with num 3 and
    /// y 0 that gives 100, 200, 300 and -100, -200.
    /// </summary>
    void CreatH(int x, int y, int num)
    {

        int upY, downY;
        upY = y;
        downY = y;
        for (int i = 0; i < num; i++)
        {
            upY += 100;
            CreatMap(x, upY);
            if (i != num - 1)
            {
                downY -= 100;
                CreatMap(x, downY);
            }

        }
    }

    void CreatMap(int x, int y)
    {
        CreatMapData temp = new CreatMapData(id, x, y);
        Datas.datas.Add(temp);
        id++;
    }
}
[System.Serializable]
public class CreatMapData
{
    public int ID;
    public int X;
    public int Y;
    public CreatMapData(int iD, int x, int y)
    {
        ID = iD;
        X = x;
        Y = y;
    }

}
[System.Serializable]
public class CreatMap
{
    public List<CreatMapData> datas;
}
