/*
 * Keeps a single persistent "Global Control" object across scenes and mirrors every Unity log
 * message into output.txt under persistentDataPath. Awake destroys any copy that isn't the object
 * found by name. InitLogger starts an empty file and subscribes logCallBack, which appends each
 * message and its stack trace.
 */
using System.IO;
using UnityEngine;

public class GlobalControl : MonoBehaviour
{
    string fullPath;

    private void Awake()
    {
        if (GameObject.Find("Global Control").gameObject != gameObject)
        {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        InitLogger();
    }

    public void InitLogger()
    {
        fullPath = Application.persistentDataPath + "/output.txt";
        if (File.Exists(fullPath))
        {
            // Deleting and recreating the file means it holds only the current session's log.
            File.Delete(fullPath);
        }

        var directoryPath = fullPath.Replace("/output.txt", "");
        if (!Directory.Exists(directoryPath))
        {
            Debug.LogError("directory is not exist");
            return;
        }

        var fs = File.Create(fullPath);
        fs.Close();

        Application.logMessageReceived += logCallBack;
    }

    private void logCallBack(string condition, string stackTrace, LogType type)
    {
        // If the file is missing, messages are dropped instead of recreating it.
        if (File.Exists(fullPath))
        {
            using (StreamWriter streamWriter = File.AppendText(fullPath))
            {
                streamWriter.WriteLine(condition);
                streamWriter.WriteLine(stackTrace);
            }
        }
    }

}
