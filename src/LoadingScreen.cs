/*
 * The loading page: its progress bar, and the tutorial to name while a level loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    public static LoadingScreen main;

    public Slider ProgressBar;
    public string TutorialName;

    void Awake()
    {
        main = this;
    }
}
