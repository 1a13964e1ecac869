/*
 * Whenever enabled, in edit mode as well as play mode, walks every RectTransform under this
 * object. It removes any SoftMaskScript, then assigns imageMat to each Image and textMat to each
 * TextMeshProUGUI, so all children switch to the given materials.
 */
using UnityEngine;
using RandomchaosLtd.SAUIM;
using TMPro;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TestPrepareMask : MonoBehaviour
{
    public Material textMat;
    public Material imageMat;

    void OnEnable()
    {
        RectTransform[] transforms = gameObject.GetComponentsInChildren<RectTransform>();

        foreach (RectTransform t in transforms)
        {
            SoftMaskScript s = t.gameObject.GetComponent<SoftMaskScript>();
            if (s)
            {
                // DestroyImmediate is used because this also runs in edit mode.
                DestroyImmediate(s);
            }

            Image img = t.gameObject.GetComponent<Image>();
            if (img)
            {
                img.material = imageMat;
            }

            TextMeshProUGUI text = t.gameObject.GetComponent<TextMeshProUGUI>();
            if (text)
            {
                text.material = textMat;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
