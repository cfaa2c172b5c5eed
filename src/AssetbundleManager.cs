/*
 * Holds the asset bundles in static fields: a book list bundle and a word-audio bundle read from
 * persistentDataPath/AI, and one book bundle at a time chosen by name. Init reloads the list
 * bundle and then loads the word bundle if none is held. LoadBookBundle and the coroutine LoadWWW2
 * replace the current book bundle only when the requested name differs or no bundle is held, and
 * they unload the previous bundle first. bookName records which book BookBundle belongs to, so
 * repeated requests for the same book reuse it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

public class AssetbundleManager
{
    public static AssetBundle BookBundle;
    public static AssetBundle WordBundle;
    public static AssetBundle BookListBundle;
    static string bookName;//当前ab包

    public static string BookName {
        get {
            return bookName;
        }

        set {
            bookName = value;
        }
    }

    public static void Init() {
        // Unity will not load a bundle that is still loaded, so the old list bundle is released
        // before the file is opened again.
        if (BookListBundle != null)
        {
            BookListBundle.Unload(true);
        }
        BookListBundle = AssetBundle.LoadFromFile(Application.persistentDataPath + "/AI/books.ab");
        LoadWordBundle();
    }

    public static void LoadWordBundle() {
        // This loads only once, and later calls keep the existing word bundle.
        if (WordBundle == null) {
            WordBundle = AssetBundle.LoadFromFile(Application.persistentDataPath + "/AI/word.ab");
        }
    }

    public static void LoadBookBundle(string pBookName)
    {

        try
        {

            // Null becomes empty so Equals below can be called on the first request.
            if (bookName == null)
            {
                bookName = "";
            }

            if (!bookName.Equals(pBookName) || BookBundle == null)
            {


                // Unload(true) also destroys assets already taken from the old book, such as clips
                // that AudioController still holds.
                if (BookBundle != null)
                {
                    BookBundle.Unload(true);
                }
               
                
                BookBundle = AssetBundle.LoadFromFile(Data.filePath + "/" + pBookName + ".ab");

                bookName = pBookName;

            }
            if (BookBundle == null)
            {
                BookBundle = null;
                Debug.Log("null    "+Data.filePath + "/" + pBookName + ".ab");
            }

            Debug.Log("[bookname]"+ pBookName);
        }
        catch (Exception e)
        {
            Tools.Error(e.ToString());
        }


    }

    public static IEnumerator LoadWWW2(string pBookName,Action stopCallBak)
    {


        yield return new WaitForSeconds(.05f);

        if (bookName == null)
        {
            bookName = "";
        }

        if (!bookName.Equals(pBookName) || BookBundle == null)
        {


            if (BookBundle != null)
            {
                BookBundle.Unload(true);
            }
            string url = Data.filePath + "/" + pBookName + ".ab";
            Debug.Log(url);

            // Version 5 is the cache version given to LoadFromCacheOrDownload, and the request is
            // polled every 0.5 s until it finishes.
            using (WWW www = WWW.LoadFromCacheOrDownload(url, 5))
            {
                while (!www.isDone)
                {
                    yield return new WaitForSeconds(0.5f);
                }
               
                // On an error the coroutine ends here, so stopCallBak is not invoked and bookName
                // keeps the previous name.
                if (!string.IsNullOrEmpty(www.error)) {
                    Debug.Log("[errer]" + www.error);
                    yield break;
                }
                    
                BookBundle = www.assetBundle;

            }

            bookName = pBookName;

        }
        if (BookBundle == null)
        {
            BookBundle = null;
            Debug.Log("null    " + Data.filePath + "/" + pBookName + ".ab");
        }

        Debug.Log("[bookname]" + pBookName);



        stopCallBak();
    }
}
