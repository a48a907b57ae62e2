/*
 * Fades by changing an Image's fillAmount by ratio per second: ratio 1 empties it, and StartGame
 * or EndGame set ratio to -1 so it fills, after which Update loads the chosen scene once it
 * reaches 1. It also stores the language choice in PlayerPrefs under lang.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FadeInOut : MonoBehaviour
{
    [SerializeField]
    private Image image;
    [SerializeField] private Button En;
    private bool start = false;
    private string scene;
    private int ratio = 1;
    void Start()
    {
        // A saved lang of 1 replays a click on the English button so its listeners apply that
        // choice again.
        if ((En != null) && PlayerPrefs.HasKey("lang") && PlayerPrefs.GetInt("lang") == 1)
        {
            En.onClick.Invoke();
        }
    }

    // Update is called once per frame
    void Update()
    {
        image.fillAmount -= ratio * Time.deltaTime;
        if (start && image.fillAmount >= 1f)
        {
            SceneManager.LoadScene(scene);
        }
    }

    public void StartGame()
    {
        ratio = -1;
        start = true;
        image.enabled = true;
        image.fillAmount -= ratio * Time.deltaTime;
        scene = "Game";
    }
    public void EndGame()
    {
        ratio = -1;
        start = true;
        image.enabled = true;
        image.fillAmount -= ratio * Time.deltaTime;
        scene = "Menu";
    }


    public void ExitGame()
    {
        Application.Quit();
    }

    public void LanguageRus()
    {
        PlayerPrefs.SetInt("lang", 0);
    }
    public void LanguageEn()
    {
        PlayerPrefs.SetInt("lang", 1);
    }
}
