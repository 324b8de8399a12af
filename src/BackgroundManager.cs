/*
 * Holds the background and tile images. On Start it gives its Canvas the main camera, so the
 * canvas renders through that camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundManager : MonoBehaviour {

    public Image background;
    public Image tile;

    private static BackgroundManager instance;

    public static BackgroundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BackgroundManager();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
   }

    void Start()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
    }

    void Update()
    {

    }
}
