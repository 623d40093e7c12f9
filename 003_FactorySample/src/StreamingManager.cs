/*
 * A scene singleton that copies files to destination paths one at a time. CopyToApplicationPath
 * queues a source with its destination and callback, or adds the callback to a source already
 * queued. When nothing is copying, Update starts the head of the queue, calling its callbacks at
 * once if the destination already exists. Otherwise CopyUrl downloads the source with WWW, writes
 * the bytes and calls every callback with the source and destination.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Landenor.Helpers.DesignPatterns;

public class StreamingManager : MonoBehaviour
{
    /// <summary>
    /// Sources in queue order; index 0 is the one Update handles next.
    /// </summary>
    protected List<string> stackCopyingFiles = new List<string>();
    protected Dictionary<string, string> toCopyFilesList = new Dictionary<string, string>();
    public delegate void OnFileCopyReady(string exUrl, string newUrl);
    protected Dictionary<string, List<OnFileCopyReady>> callBacksForFile = new Dictionary<string, List<OnFileCopyReady>>();
    /// <summary>
    /// Holds the source being copied. Update waits while this list is not empty, so at most one
    /// copy runs at a time.
    /// </summary>
    protected List<string> copying = new List<string>();
    
    static public StreamingManager Instance
    {
        get
        {
            return SingletonSceneOnlyGameObjectWithComponent<StreamingManager>.Instance;
        }
    }
    
    public void CopyToApplicationPath(string from, string to, OnFileCopyReady callback)
    {
        // Requests are keyed by source. A repeated source keeps its first destination and only
        // adds its callback.
        if (!stackCopyingFiles.Contains(from))
        {
            stackCopyingFiles.Add(from);
            toCopyFilesList.Add(from, to);
            List<OnFileCopyReady> cbl = new List<OnFileCopyReady>();
            cbl.Add(callback);
            callBacksForFile.Add(from, cbl);
        }
        else
        {
            List<OnFileCopyReady> l;
            if (callBacksForFile.ContainsKey(from))
            {
                l = callBacksForFile[from];
            }
            else
            {
                l = new List<OnFileCopyReady>();
            }

            l.Add(callback);
        }
    }
    
    void Update()
    {
        if (copying.Count == 0 && toCopyFilesList.Count > 0)
        {
            string from = stackCopyingFiles[0];
            string to   = toCopyFilesList[from];

            // An existing destination counts as done: callbacks run, the entry is dropped, and the
            // next queued file waits for the next frame.
            if (File.Exists(to))
            {
                Debug.LogWarning("File already exists : " + to);
                List<OnFileCopyReady> callbacks = callBacksForFile[from];
                if (callbacks != null)
                {
                    foreach (var cb in callbacks)
                    {
                        cb(from, to);
                    }
                }
                callBacksForFile.Remove(from);
                stackCopyingFiles.RemoveAt(0);
                toCopyFilesList.Remove(from);

                return;
            }

            copying.Add(from);
            StartCoroutine(CopyUrl(from, to));
        }
    }
        
    IEnumerator CopyUrl(string urlFrom, string urlTo)
    {
        Debug.LogWarning(string.Format("Start Cortoutine Copy {0}   {1}", urlFrom, urlTo));
        WWW www = new WWW(urlFrom);
        yield return www;
        
        // On a download error the entry is removed without calling its callbacks.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("Error when download www : " + www.url + ", error : " + www.error);
            callBacksForFile.Remove(urlFrom);
            copying.Remove(urlFrom);
            stackCopyingFiles.RemoveAt(0);
            toCopyFilesList.Remove(urlFrom);
            yield break;
        }
        
        var bytes = www.bytes;
        string directoryPath = Path.GetDirectoryName(urlTo);
        // Destination directories are created as needed, and FileMode.Create overwrites any file
        // already there.
        Directory.CreateDirectory(directoryPath);
        
        var streamWriter = new FileStream(urlTo, FileMode.Create, FileAccess.Write);
        
        using(streamWriter)
        {
            streamWriter.Write(bytes, 0, bytes.Length);
            streamWriter.Close();
        }

        List<OnFileCopyReady> callbacks = callBacksForFile[urlFrom];
        if (callbacks != null)
        {
            foreach (var cb in callbacks)
            {
                cb(urlFrom, urlTo);
            }
        }
        callBacksForFile.Remove(urlFrom);

        copying.Remove(urlFrom);
        // The head is removed by index, which matches this source because only the head is ever
        // being copied.
        stackCopyingFiles.RemoveAt(0);
        toCopyFilesList.Remove(urlFrom);
    }
}
