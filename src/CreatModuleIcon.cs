/*
 * For every object in Objs, a coroutine started on enable waits frame by frame until texture is
 * non-null, then encodes it as PNG and writes it to SavePath under the object's name plus
 * "_icon.png".
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CreatModuleIcon : MonoBehaviour
{
    public List<GameObject> Objs;
    Texture2D texture;
    public string SavePath;

    private void OnEnable()
    {
        foreach (GameObject obj in Objs)
        {
            StartCoroutine(GetTexture(obj));
        }
    }

    IEnumerator GetTexture(GameObject Obj)
    {
        while (texture == null)
        {
            yield return null;
        }
        byte[] bytes = texture.EncodeToPNG();
        // The folder is created when missing so that File.Open can create the file inside it.
        if (!Directory.Exists(SavePath))
        {
            Directory.CreateDirectory(SavePath);
        }
        var file = File.Open(SavePath + "/" + Obj.name + "_icon.png", FileMode.Create);
        var binary = new BinaryWriter(file);
        binary.Write(bytes);
        file.Close();
        Debug.Log(Obj.name + "已转换");
    }
}
