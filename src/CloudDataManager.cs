/*
 * Backs up and restores the player's progress on a server, keyed by the signed-in Google Play
 * Games email. Upload gathers money, two unlock flags and the per-item ownership lists from the
 * game's managers into a GameData and posts it as JSON. RetrieveData posts the email and reads
 * back the stored record. A fetch either only fills cloudGameData or, when started through Load,
 * also writes the data into local saves and restarts at the Splash scene. GetDetail and
 * CloudDetail count owned items the same way and show the local and cloud summaries side by side
 * in dataUI[0] and dataUI[1].
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One summary panel's widgets; dataUI[0] receives the local progress and dataUI[1] the cloud copy.
/// </summary>
[Serializable]
public class DataUI
{
    public Text money, livery, klakson, velg, bumper, strobo, sdd;
    public GameObject shdPlus;
}

public class CloudDataManager : MonoBehaviour
{
    /// <summary>
    /// uploadUrl receives the form fields email and data; downloadUrl receives email and answers
    /// with either the saved record as JSON or the exact text "Data not found".
    /// </summary>
    public string uploadUrl, downloadUrl;
    public string testURL;
    public CanvasGroup loadButton;

    private string currentDataDetail;
    /// <summary>
    /// Last record parsed from the server; CloudDetail clears it before each fetch, so it stays
    /// null when that fetch fails.
    /// </summary>
    public GameData cloudGameData;
    public DataUI[] dataUI;

    /// <summary>
    /// Filled in Awake; only the Test request passes this dictionary, while Upload and RetrieveData
    /// set their headers on each request directly.
    /// </summary>
    private Dictionary<string, string> headers = new Dictionary<string, string>();

    public Text playerEmailLabel, lastUpdateLabel, tryAgainLabel;
    public GameObject loading, notLoggedIn, notLoggedInPopup;
    public CanvasGroup saveBtn;

    public string Email
    {
        get
        {
            return VeltaRo.GooglePlayGameServices.PlayerEmail;
        }
    }

    public bool LoggedIn
    {
        get
        {
            return VeltaRo.GooglePlayGameServices.LoggedIn;
        }
    }

    private void Awake()
    {
        headers.Add("Accept", "*/*");
        headers.Add("Accept-Encoding", "gzip, deflate");
        headers.Add("Content-Type", "application/x-www-form-urlencoded");
        headers.Add("User-Agent", "runscope/0.1");
    }

    /// <summary>
    /// Keyboard shortcuts: S uploads, D fetches without touching local saves, E runs the test
    /// request.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
            StartCoroutine(Upload());

        if (Input.GetKeyDown(KeyCode.D))
            StartCoroutine(RetrieveData());

        if (Input.GetKeyDown(KeyCode.E))
            StartCoroutine(Test());
    }

    /// <summary>
    /// With null post data WWW sends a GET to testURL, and the response or error is only printed.
    /// </summary>
    IEnumerator Test()
    {
        WWW w = new WWW(testURL, null, headers);

        yield return w;

        if (!String.IsNullOrEmpty(w.error))
        {
            print("Error " + w.error);
        }
        else
        {
            print(w.text);
        }
    }

    public void Save()
    {
        StartCoroutine(Upload());
    }

    /// <summary>
    /// Passing true makes the fetched data overwrite local saves and reload the game.
    /// </summary>
    public void Load()
    {
        StartCoroutine(RetrieveData(true));
    }

    /// <summary>
    /// Sends the current local progress; nothing is sent when the player is not signed in.
    /// </summary>
    IEnumerator Upload()
    {
        if (LoggedIn)
        {
            // Flags are stored as 1 or 0, and each list holds one int per item where 1 means
            // owned.
            GameData data = new GameData();
            data.player_money = MoneyManager.Money;
            data.player_liveries = LobbyBusManager.Liveries;
            data.player_upgrade_shd = EasySaveManager.SHD_Upgraded ? 1 : 0;
            data.player_buy_sdd = EasySaveManager.SDD_Unlocked ? 1 : 0;
            data.player_velg = LobbyBusManager.Velgs;
            data.player_bumper_depan = LobbyBusManager.FrontBumpers;
            data.player_bumper_belakang = LobbyBusManager.RearBumpers;
            data.player_strobe = LobbyBusManager.Strobo;
            data.player_klakson = LobbyBusManager.Klakson;
            data.player_telolet = LobbyBusManager.Telolet;

            WWWForm form = new WWWForm();
            form.AddField("email", Email);
            // GameData travels as a JSON string inside a form field, so the server sees one
            // urlencoded value.
            form.AddField("data", JsonUtility.ToJson(data));

            Debug.Log(JsonUtility.ToJson(data));

            UnityWebRequest www = UnityWebRequest.Post(uploadUrl, form);
            www.downloadHandler = new DownloadHandlerBuffer();
            // Without chunked transfer the body is sent in one piece with a known length.
            www.chunkedTransfer   = false;
            www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            www.SetRequestHeader("Accept-Encoding", "gzip, deflate");
            www.SetRequestHeader("User-Agent", "runscope/0.1");
            yield return www.Send();

            // Upload results are only logged; no UI changes on success or failure.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log(www.downloadHandler.text + " Form upload complete!");
            }
            www.Dispose();
        }
        else
        {
            // Without a signed-in account, the popup is the only effect.
            notLoggedInPopup.SetActive(true);
            yield return null;
        }
    }

    /// <summary>
    /// Fetches the stored record for the signed-in email; populate decides whether it is also
    /// applied to local saves.
    /// </summary>
    IEnumerator RetrieveData(bool populate = false)
    {
        if (LoggedIn)
        {
            // The loading indicator and the disabled save button stay in place until the request
            // finishes.
            loading.SetActive(true);
            saveBtn.interactable = false;
            notLoggedIn.SetActive(false);

            WWWForm form = new WWWForm();
            form.AddField("email", Email);

            UnityWebRequest www = UnityWebRequest.Post(downloadUrl, form);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            www.SetRequestHeader("Accept-Encoding", "gzip, deflate");
            www.SetRequestHeader("User-Agent", "runscope/0.1");
            yield return www.Send();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                // Localization 0 selects English, any other value Indonesian; the label's parent
                // object acts as the retry panel.
                tryAgainLabel.text = www.error + "\n\n" + (LocalizationManager.Localization == 0 ? "tap here to try again" : "tap di sini untuk mencoba lagi");
                tryAgainLabel.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log(www.downloadHandler.text);

                // The server's no-record answer is matched as exact text before any JSON parsing.
                if (www.downloadHandler.text == "Data not found")
                {
                    tryAgainLabel.text = (LocalizationManager.Localization == 0 ? "Data not found" : "Tidak terdapat data dengan e-mail ini") + "\n\n" +  (LocalizationManager.Localization == 0 ? "tap here to try again" : "tap di sini untuk mencoba lagi");
                    tryAgainLabel.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    // The record is parsed twice: player_data is itself a JSON string holding the
                    // GameData.
                    CloudData retrieved = JsonUtility.FromJson<CloudData>(www.downloadHandler.text);
                    playerEmailLabel.text = Email;
                    Debug.Log(retrieved.last_update);
                    lastUpdateLabel.text = "last update: " + retrieved.last_update;
                    cloudGameData = JsonUtility.FromJson<GameData>(retrieved.player_data);

                    if (populate)
                    {
                        PopulateData(cloudGameData);
                    }
                }
            }
            www.Dispose();

            // Reached after both the error and the success path, so the UI never stays locked
            // after a completed request.
            loading.SetActive(false);
            saveBtn.interactable = true;
        }
        else
        {
            notLoggedIn.SetActive(true);
            yield return null;
        }
    }

    /// <summary>
    /// Overwrites local saves with a cloud GameData, then loads the Splash scene so the game starts
    /// again from the replaced values.
    /// </summary>
    void PopulateData(GameData data)
    {
        ES2.Save(data.player_money, "Money");
        EasySaveManager.SHD_Upgraded = data.player_upgrade_shd == 1 ? true : false;
        EasySaveManager.SDD_Unlocked = data.player_buy_sdd == 1 ? true : false;

        // Each list index becomes its own key; for example, player_liveries [1,0,1] saves livery-0
        // true, livery-1 false and livery-2 true.
        for (int i = 0; i < data.player_liveries.Count; i++)
            ES2.Save(data.player_liveries[i] == 1 ? true : false, "livery-" + i);

        for (int i = 0; i < data.player_velg.Count; i++)
            ES2.Save(data.player_velg[i] == 1 ? true : false, "velg-" + i);

        for (int i = 0; i < data.player_bumper_depan.Count; i++)
            ES2.Save(data.player_bumper_depan[i] == 1 ? true : false, "fBumper-" + i);

        for (int i = 0; i < data.player_bumper_belakang.Count; i++)
            ES2.Save(data.player_bumper_belakang[i] == 1 ? true : false, "rBumper-" + i);

        for (int i = 0; i < data.player_klakson.Count; i++)
            ES2.Save(data.player_klakson[i] == 1 ? true : false, "klakson-" + i);

        for (int i = 0; i < data.player_telolet.Count; i++)
            ES2.Save(data.player_telolet[i] == 1 ? true : false, "telolet-" + i);

        for (int i = 0; i < data.player_strobe.Count; i++)
            ES2.Save(data.player_strobe[i] == 1 ? true : false, "strobo-" + i);

        SceneManager.LoadScene("Splash");
    }

    /// <summary>
    /// Counts owned items in the local save (entries equal to 1) and fills dataUI[0]; for example,
    /// liveries [1,0,1] show 2.
    /// </summary>
    public void GetDetail()
    {
        int busCount = 0;
        List<int> livery = LobbyBusManager.Liveries;
        for (int i = 0; i < livery.Count; i++)
        {
            if (livery[i] == 1)
                busCount++;
        }

        bool shdUpgrade = EasySaveManager.SHD_Upgraded;
        bool sddBus = EasySaveManager.SDD_Unlocked;

        // Horns combine klakson and telolet entries into one count.
        int horn = 0;
        List<int> klakson = LobbyBusManager.Klakson;
        for (int i = 0; i < klakson.Count; i++)
        {
            if (klakson[i] == 1)
                horn++;
        }
        List<int> telolet = LobbyBusManager.Telolet;
        for (int i = 0; i < telolet.Count; i++)
        {
            if (telolet[i] == 1)
                horn++;
        }

        int velgCount = 0;
        List<int> velg = LobbyBusManager.Velgs;
        for (int i = 0; i < velg.Count; i++)
        {
            if (velg[i] == 1)
                velgCount++;
        }

        // Front and rear bumpers share one count; front [1,1] and rear [0,1] give 3.
        int bumperCount = 0;
        List<int> bumperFront = LobbyBusManager.FrontBumpers;
        for (int i = 0; i < bumperFront.Count; i++)
        {
            if (bumperFront[i] == 1)
                bumperCount++;
        }
        List<int> bumperRear = LobbyBusManager.RearBumpers;
        for (int i = 0; i < bumperRear.Count; i++)
        {
            if (bumperRear[i] == 1)
                bumperCount++;
        }

        int stroboCount = 0;
        List<int> strobo = LobbyBusManager.Strobo;
        for (int i = 0; i < strobo.Count; i++)
        {
            if (strobo[i] == 1)
                stroboCount++;
        }

        // N0 adds group separators with no decimals under the current culture, e.g. 1234567
        // becomes "1,234,567".
        dataUI[0].money.text = MoneyManager.Money.ToString("N0");
        dataUI[0].livery.text = busCount.ToString();
        dataUI[0].klakson.text = horn.ToString();
        dataUI[0].velg.text = velgCount.ToString();
        dataUI[0].bumper.text = bumperCount.ToString();
        dataUI[0].strobo.text = stroboCount.ToString();
        dataUI[0].shdPlus.SetActive(shdUpgrade);
        // The SDD label is white when that bus is unlocked and gray otherwise.
        dataUI[0].sdd.color = sddBus ? Color.white : Color.gray;
    }

    /// <summary>
    /// Starts CloudDetail by name so it runs as a coroutine on this behaviour.
    /// </summary>
    public void GetCloudDetail()
    {
        StartCoroutine("CloudDetail");
    }

    /// <summary>
    /// Same counting as GetDetail, but reads the fetched cloudGameData and writes into dataUI[1].
    /// </summary>
    IEnumerator CloudDetail()
    {
        // Waits for this fetch alone: a failed one shows nothing, not the last data.
        cloudGameData = null;
        yield return StartCoroutine(RetrieveData());
        if (cloudGameData == null)
            yield break;

        int busCount = 0;
        List<int> livery = cloudGameData.player_liveries;
        for (int i = 0; i < livery.Count; i++)
        {
            if (livery[i] == 1)
                busCount++;
        }

        bool shdUpgrade = cloudGameData.player_upgrade_shd == 1 ? true : false;
        bool sddBus = cloudGameData.player_buy_sdd == 1 ? true : false;

        int horn = 0;
        List<int> klakson = cloudGameData.player_klakson;
        for (int i = 0; i < klakson.Count; i++)
        {
            if (klakson[i] == 1)
                horn++;
        }
        List<int> telolet = cloudGameData.player_telolet;
        for (int i = 0; i < telolet.Count; i++)
        {
            if (telolet[i] == 1)
                horn++;
        }

        int velgCount = 0;
        List<int> velg = cloudGameData.player_velg;
        for (int i = 0; i < velg.Count; i++)
        {
            if (velg[i] == 1)
                velgCount++;
        }

        int bumperCount = 0;
        List<int> bumperFront = cloudGameData.player_bumper_depan;
        for (int i = 0; i < bumperFront.Count; i++)
        {
            if (bumperFront[i] == 1)
                bumperCount++;
        }
        List<int> bumperRear = cloudGameData.player_bumper_belakang;
        for (int i = 0; i < bumperRear.Count; i++)
        {
            if (bumperRear[i] == 1)
                bumperCount++;
        }

        int stroboCount = 0;
        List<int> strobo = cloudGameData.player_strobe;
        for (int i = 0; i < strobo.Count; i++)
        {
            if (strobo[i] == 1)
                stroboCount++;
        }

        dataUI[1].money.text = cloudGameData.player_money.ToString("N0");
        dataUI[1].livery.text = busCount.ToString();
        dataUI[1].klakson.text = horn.ToString();
        dataUI[1].velg.text = velgCount.ToString();
        dataUI[1].bumper.text = bumperCount.ToString();
        dataUI[1].strobo.text = stroboCount.ToString();
        dataUI[1].shdPlus.SetActive(shdUpgrade);
        dataUI[1].sdd.color = sddBus ? Color.white : Color.gray;
    }

    /// <summary>
    /// Registers a handler that hides the not-logged-in panel and loads the cloud summary once
    /// sign-in succeeds, then starts sign-in.
    /// </summary>
    public void Login()
    {
        VeltaRo.GooglePlayGameServices.onLoggedIn += delegate {
            notLoggedIn.SetActive(false);
            GetCloudDetail();
        };

        VeltaRo.GooglePlayGameServices.SignIn();
    }
}
