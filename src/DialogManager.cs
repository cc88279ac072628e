/*
 * Loads dialog lines from a CSV into a static map keyed by id and serves them either randomly
 * without repeats or in sequence. Start fills the map, so lookups only find data after it runs.
 * Per-id progress lives in static dictionaries that persist across calls and are not reset when
 * the data reloads.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DialogManager : MonoBehaviour
{
    public static DialogManager Instance { get; private set; }
    /// <summary>
    /// Destroys only this duplicate component, not its GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }


    [Header("Ids")]
    public string sniperResponseID;
    public string sniperInterruptedID;
    public string notEnoughGoldID;
    //文章を保持する
    public static Dictionary<string, string[]> dialogData =new Dictionary<string, string[]>();    //文章 idは titleのようなもの
    /// <summary>
    /// Per id, the indices already returned by GetRandomDialog in the current cycle.
    /// </summary>
    static readonly Dictionary<string, List<int>> usedIndices = new Dictionary<string, List<int>>();
    static readonly Dictionary<string, int> lastIndices = new Dictionary<string, int>();

    void Start()
    {
        dialogData = InitializeDialogs();
    }

    public static string[] GetDialogs(string id)
    {



        // Unknown ids give null rather than throwing.
        if (dialogData.ContainsKey(id))
        {
            return dialogData[id];
        }
        else
        {
            return null;
        }
    }

    public static string GetRandomDialog(string id)
    {
        int rand = 0;

        if (usedIndices.ContainsKey(id))
        {
            // Once every index is used the list clears; rand is still 0, so index 0 comes back and
            // a new cycle starts. E.g. with three lines: 0, then 1 and 2 in random order, then 0
            // again.
            if (dialogData[id].Length - usedIndices[id].Count < 1)
            { usedIndices[id].Clear(); }


            while (usedIndices[id].Contains(rand))
            {
                // The int overload excludes the upper bound, so this retries over 1 to Length-1
                // until an unused index appears.
                rand = UnityEngine.Random.Range(1, dialogData[id].Length);
            }
            usedIndices[id].Add(rand);

            if (GameManager.Instance.Debug)
                Debug.Log(rand);
        }
        else
        {
            // The first request for an id always gives the first line.
            rand = 0;
            usedIndices.Add(id, new List<int>());
            usedIndices[id].Add(0);
        }
        return dialogData[id][rand];
    }

    public static bool TryGetDialogInOrder(string id, out string dialog)
    {
        int index=0;

        if (lastIndices.ContainsKey(id))    //ｽﾄｯﾌﾟしてるidを参照してるか
        {
            if (lastIndices[id] >= dialogData[id].Length - 1)    //出力しようとしてるindexが1番おおきくないか
            {
                dialog = null;
                return false;
            }
            else
            {
                lastIndices[id]++;   //次のindexへ進める
                index = lastIndices[id];

                if (GameManager.Instance.Debug)
                    Debug.Log(index);
            }
        }
        else//	参照してないなら参照にして最後に出したindexを0にしておく
        {
            index = 0;
            lastIndices.Add(id, 0);
        }

        dialog = dialogData[id][index]; //ダイアログを取ってくる

        // True means the returned line is the last one. E.g. with three lines: 0 gives false, 1
        // false, 2 true, then null with false.
        if (lastIndices[id] == (dialogData[id].Length - 1))    //次に出すindexは最大か
        {
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// The relative path resolves against the working directory; the result is the same shared
    /// dialogData filled by ParseToDialogData.
    /// </summary>
    private static Dictionary<string, string[]> InitializeDialogs()
    {
        StreamReader sr = new StreamReader("Assets/Dialog/Dialog.csv");  //streamreaderでDialog.csvを読む
        string fileContents = sr.ReadToEnd(); //全部の中にひとつづつcsvが入ってく
        sr.Close();

        ParseToDialogData(fileContents);

        return (dialogData);
    }

    /// <summary>
    /// A duplicate id makes Dictionary.Add throw, leaving the map partly filled.
    /// </summary>
    public static void ParseToDialogData(string text)
    {
        dialogData.Clear();

        DialogContainer[] dc = CSVSerializer.Deserialize<DialogContainer>(text);

        foreach (DialogContainer row in dc)
        {
            dialogData.Add(row.id, row.dialogOptions);
        }
    }

    /// <summary>
    /// Reloads the file, overwriting the shared dialogData, and lists each id with its lines
    /// beneath.
    /// </summary>
    public static string DebugString()
    {
        Dictionary<string, string[]> dialogData = InitializeDialogs();
        string s = "";
        string[] keys = new string[dialogData.Count];
        dialogData.Keys.CopyTo(keys, 0);
        string[] dialogOptions;


        for (int i = 0; i < keys.Length; i++)
        {
            s += "id: " + keys[i] + "\n";
            dialogOptions = dialogData[keys[i]];

            for (int j = 0; j < dialogOptions.Length; j++)
            {
                s += " - " + dialogOptions[j] + "\n";
            }
        }

        return (s);
    }
}
