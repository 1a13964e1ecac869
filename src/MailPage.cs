/*
 * Builds two tab pages of mail: incoming gift requests and outgoing wish requests, both fetched
 * from MailController.main. Each request is matched to a prefab in MailRequestPrefabs by request
 * type and item id, and requests with no matching prefab are dropped. The instances replace
 * whatever sits under the page's "Area" child, and a child named "Mail=0" is shown only when
 * nothing was built. The init handlers store their pages so MailsReceived can rebuild them later;
 * each MailRequest calls it back after it handles its own request.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MailPage : MonoBehaviour
{
    public MailRequest[] MailRequestPrefabs;

    private TabPage mPageMailIN;
    private TabPage mPageMailOUT;

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Rebuilds only the pages whose init handler has already run, since the page fields stay null
    /// until then and the Unity object checks skip them.
    /// </summary>
    public void MailsReceived()
    {
        if (mPageMailIN)
            OnShowPageMailIN(mPageMailIN);

        if (mPageMailOUT)
            OnShowPageMailOUT(mPageMailOUT);
    }

    public void OnInitPageIN(TabPage page)
    {
        mPageMailIN = page;
        // Passing an empty list just clears the Area, so the page stays blank until its show
        // handler fills it.
        FillContent(page, new List<MailRequest>());
    }

    public void OnInitPageOUT(TabPage page)
    {
        mPageMailOUT = page;
        FillContent(page, new List<MailRequest>());
    }

    public void OnShowPageMailIN(TabPage page)
    {
        var request = MailController.main.GetGiftRequests();
        var objects = new List<MailRequest>();

        foreach (var mailRequestData in request)
        {
            // The first prefab whose type and item id both match is used, so if two Gift prefabs
            // share an id, only the earlier array entry ever appears.
            var prefab = MailRequestPrefabs.FirstOrDefault(x => x.RequestType == MailRequestTypes.Gift && x.ItemId.ItemID == mailRequestData.GiftId);
            if (prefab)
            {
                var instance = Instantiate(prefab);
                instance.Init(mailRequestData);
                objects.Add(instance);
            }
        }

        // Counted after filtering, so requests without a prefab leave the empty indicator on just
        // as if there were no requests.
        var zeroContentView = (objects.Count == 0);

        var mailZero = page.transform.FindDeepChild("Mail=0");
        if (mailZero)
            mailZero.gameObject.SetActive( zeroContentView);

        FillContent(page, objects);    
    }

    /// <summary>
    /// Turns the indicator on whatever the page holds, and leaves the Area's content untouched.
    /// </summary>
    public void SetZeroContentIndicator(TabPage page)
    {
        var mailZero = page.transform.FindDeepChild("Mail=0");
        if (mailZero)
            mailZero.gameObject.SetActive(true);
    }

    public void OnShowPageMailOUT(TabPage page)
    {
        var wish = MailController.main.GetWishRequests();
        var objects = new List<MailRequest>();

        foreach (var mailRequestData in wish)
        {
            var prefab = MailRequestPrefabs.FirstOrDefault(x => x.RequestType == MailRequestTypes.Wish && x.ItemId.ItemID == mailRequestData.GiftId);
            if (prefab)
            {
                var instance = Instantiate(prefab);
                instance.Init(mailRequestData);
                objects.Add(instance);
            }
        }

        var zeroContentView = (objects.Count == 0);

        var mailZero = page.transform.FindDeepChild("Mail=0");
        if (mailZero)
            mailZero.gameObject.SetActive(zeroContentView);

        FillContent(page, objects);
    }

    /// <summary>
    /// Old children are removed with Destroy, which Unity defers to the end of the frame, so
    /// destroying them while iterating the Area does not disturb the loop.
    /// </summary>
    private void FillContent(TabPage page, List<MailRequest> mailObjects)
    {
        var area = page.transform.FindDeepChild("Area", false);
        if (area)
        {
            foreach (Transform item in area)
            {
                Destroy(item.gameObject);
            }

            foreach (var mailRequest in mailObjects)
            {
                // SetParent keeps world transforms by default, so the scale is reset to one
                // afterwards to keep the prefab's own size inside the layout.
                mailRequest.transform.SetParent(area);
                mailRequest.transform.localScale = Vector3.one;
                // Each entry needs this back-reference to call MailsReceived once it has been
                // handled.
                mailRequest.MailPageScript = this;
            }
        }
    }
}
