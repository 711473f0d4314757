/*
 * Shows a full-screen house-ad image fetched from a server. Start sizes the image for the screen
 * orientation, hides the canvas and decides from stored PlayerPrefs whether loadbanner runs.
 * loadbanner reads an XML reply and downloads the image. It shows the canvas and pauses the game,
 * keeps the spot, ad and link values for click reporting, stores the next allowed show time and
 * reports the impression. clicked reports the click and calls closenow, which unpauses and
 * destroys the object.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Security.Cryptography;

public class vg_interstitialingame : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake and used as the base of every request.
    /// </summary>
    public static string houseadslink, houseadslinkbanner; // server link for promoting house ads
    public static string[] addcomarray;
    public static int adcounter;

    private string BundleId;        //< Bundle ID for Android
    private string BundleIdIos;
    [HideInInspector]
    public string UnityId;
    [HideInInspector]
    public string UnityIdIos;
    [HideInInspector]
    public string FBAdCode;
    private Texture2D bannerimg; //< banner for ingame promotion
    public Image instImage; //< banner for ingame promotion
    public GameObject instcanvas; //< banner for ingame promotion
    string blink;           //< banner link for ingame promotion
    private string spotid;
    private string adid;

    void Awake()
    {


        houseadslink = "https://houseads.example";
        houseadslinkbanner = "https://houseads.example";
        BundleId = vg_interstitial.GBundleId;
    }

    void SetInit()
    {

    }

    void OnHideUnity(bool isGameShown)
    {
        if (isGameShown)
        {
        }
    }

    void Start()
    {

        // Persists across scene loads until closenow destroys it.
        DontDestroyOnLoad(gameObject);

        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        // Whole seconds since the Unix epoch, the same unit as the stored timeout.
        int cur_time = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;

        if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            // The image is 96% of the reference resolution in each direction (983.04 = 0.96 ×
            // 1024, 737.28 = 0.96 × 768).
            instImage.rectTransform.sizeDelta = new Vector2(983.04f, 737.28f);
            instcanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1024, 768);
        }
        else {
            instImage.rectTransform.sizeDelta = new Vector2(737.28f, 983.04f);
            instcanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(768, 1024);
        }

        instcanvas.SetActive(false);
        // Both keys read 0 when absent, so the first launch loads an ad. A later launch before the
        // timeout, with the flag still 0, skips the ad and sets the flag. From then on the flag is
        // 1 and every start loads an ad.
        if (PlayerPrefs.GetInt("vginstsecondtimepromo") == 1 || cur_time > PlayerPrefs.GetInt("vginstshowtimeoutpromo"))
        {
            StartCoroutine(loadbanner());
        }
        else
        {
            PlayerPrefs.SetInt("vginstsecondtimepromo", 1);
        }

    }
    public void clicked()
    {
        Debug.Log("click");
        StartCoroutine(makeclick());

    }

    public void closenow()
    {
        // Undoes the pause set in loadbanner. It must come before the delay, because
        // WaitForSeconds uses scaled time and would never finish at timeScale 0.
        Time.timeScale = 1;
        StartCoroutine(removenowdelay());
    }

    System.Collections.IEnumerator removenowdelay()
    {
        yield return new WaitForSeconds(0.05f);
        instcanvas.SetActive(false);
        Destroy(gameObject);
    }

    IEnumerator makeclick() //success click callback
    {
        // Reports the click using the spot and ad ids stored by loadbanner.
        WWW www = new WWW(houseadslink + "/loadbanneringame.php?clicked=1&spotid=" + spotid + "&adid=" + adid + "&bid=" + vg_interstitial.GBundleId + "&deviceid=" + SystemInfo.deviceUniqueIdentifier);
        yield return www;
        Debug.Log("click command " + blink);
        // The link is split on ':'; for "IAP:x" the second part is logged. A link with no colon
        // leaves one element.
        string[] addcomarray = blink.Split(':');
        if (addcomarray[0] == "IAP")
        {
            Debug.Log("show inapp -> " + addcomarray[1]);
        }
        closenow();

    }
    
    IEnumerator impressionok() //success open callback
    {
        WWW www = new WWW(houseadslink + "/loadbanneringame.php?impressieok=1&spotid=" + spotid + "&adid=" + adid + "&bid=" + vg_interstitial.GBundleId + "&deviceid=" + SystemInfo.deviceUniqueIdentifier);
        yield return www;
    }

    private int maxpromo;

    public IEnumerator loadbanner(int start = 0 /*start id = 0*/)
    {
        Debug.Log(houseadslink + "/loadbanneringame.php?load=" + start + "&bid=" + vg_interstitial.GBundleId + "&deviceid=" + SystemInfo.deviceUniqueIdentifier);
        WWW www = new WWW(houseadslink + "/loadbanneringame.php?load=" + start + "&bid=" + vg_interstitial.GBundleId + "&deviceid=" + SystemInfo.deviceUniqueIdentifier);
        yield return www;
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(www.text);
        // Selects the root element, which must be named banner.
        XmlNodeList bannerinfo = doc.SelectNodes("banner");
        // A packed value of "zero" means no ad; then nothing is shown and no timeout is stored.
        if (bannerinfo[0].SelectSingleNode("packed").InnerText != "zero")
        {
            WWW wwwimg = new WWW(bannerinfo[0].SelectSingleNode("image").InnerText);
            // LoadImageIntoTexture resizes this texture to the downloaded image, so the sprite
            // below covers the whole image with a centered pivot.
            bannerimg = new Texture2D(300, 250, TextureFormat.RGB24, false);
            yield return wwwimg;
            wwwimg.LoadImageIntoTexture(bannerimg);

            Sprite imagespr = Sprite.Create(bannerimg, new Rect(0, 0, bannerimg.width, bannerimg.height), new Vector2(0.5f, 0.5f));
            instImage.sprite = imagespr;

            instcanvas.SetActive(true);
            // The game stays paused until closenow is called.
            Time.timeScale = 0;



            spotid = bannerinfo[0].SelectSingleNode("spotid").InnerText;
            adid = bannerinfo[0].SelectSingleNode("adid").InnerText;
            blink = bannerinfo[0].SelectSingleNode("link").InnerText;

            System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            int cur_time = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
            // showtimeout is in minutes: a value of 30 stores the current seconds plus 1800.
            PlayerPrefs.SetInt("vginstshowtimeoutpromo", cur_time + (int.Parse(bannerinfo[0].SelectSingleNode("showtimeout").InnerText)*60));

            StartCoroutine(impressionok());
        }
    }

}
