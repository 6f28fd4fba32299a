/*
 * Persistent MonoBehaviour that owns a camera and four season objects under SeasonRef. It keeps
 * the most recently awakened instance in a static field and switches which season is visible.
 */
using UnityEngine;

public class SeasonsMngr : MonoBehaviour
{
    public static SeasonsMngr instance;

    private UnityEngine.Camera cam;
    private GameObject[] seasons;

    private void Awake()
    {
        // The last instance to run Awake wins, and it survives scene loads through
        // DontDestroyOnLoad.
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Start runs after Awake, so calling SetSeason or SetSolidColor before the first Start
        // finds cam and seasons still null.
        cam = GetComponentInChildren<UnityEngine.Camera>();

        seasons = new GameObject[4];
        for (int i = 0; i < 4; ++i)
        {
            string path = string.Format("SeasonRef/Season{0}", i);
            // The children must be named Season0 to Season3 under SeasonRef.
            GameObject season = transform.FindChild(path).gameObject;
            seasons[i] = season;
        }
    }

    public void SetSolidColor(Color _color)
    {
        cam.backgroundColor = _color;
    }

    /// <summary>
    /// Activates only the matching index and deactivates the rest, so an index outside 0–3 hides
    /// all four. activeSelf is checked first to avoid redundant SetActive calls.
    /// </summary>
    public void SetSeason(int _season)
    {
        for (int i = 0; i < seasons.Length; ++i)
        {
            if (i == _season)
            {
                if (seasons[i].activeSelf == false)
                {
                    seasons[i].SetActive(true);
                }
            }
            else
            {
                if (seasons[i].activeSelf)
                {
                    seasons[i].SetActive(false);
                }
            }
        }
    }
}
