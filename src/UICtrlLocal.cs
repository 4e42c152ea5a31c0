/*
 * Drives a local two-player match UI: a settings screen for match length, a character picker for
 * each player, a start countdown, in-game gauges, a pause screen and an end-of-match results
 * screen. Start wires the slider and button listeners, and most of them forward to a
 * CakePartyManagerLocal that must be handed in through SetCakePartyManager before the first click.
 * Character clicks go through the SetPlayerCharacter delegate. It points at the player 1 setter
 * until the player button advances to player 2, and ResetCharacterSelection points it back. The
 * manager pushes state in through the public setters for time, saturation, cupcakes, bonuses,
 * points and end data. FixedUpdate animates the chocolate waves and shrinks the countdown text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class UICtrlLocal : MonoBehaviour
{
    [SerializeField]
    private AudioSource ButtonClick;
    [SerializeField]
    private AudioSource SliderSwipe;
    [SerializeField]
    private AudioSource Selected;
    [SerializeField]
    private AudioSource Winding;
    [SerializeField]
    private AudioSource EndWinding;
    [SerializeField]
    private AudioSource Ticking;
    [SerializeField]
    private AudioSource Ring;

    [SerializeField]
    private GameObject PlayerPrefab;
    [SerializeField]
    private List<Image> CharactersImg = new List<Image>();
    [SerializeField]
    private GameObject ChocolateVignette;

    /// <summary>
    /// Grey tint painted on a character's highlight image to mark it as taken; white means free.
    /// </summary>
    private Color32 SelectedColor = new Color32 { r = 150, g = 150, b = 150, a = 255 };
    private delegate void SetCharacter(int CharacterID);

    /// <summary>
    /// Index of player 1's pick, with -1 meaning nothing chosen yet; the player button refuses to
    /// advance while it is -1.
    /// </summary>
    private int Player1SelectedID = -1;
    /// <summary>
    /// Holds the object spawned from PlayerPrefab; because it stays non-null, the second player is
    /// instantiated at most once even if the player button is pressed again.
    /// </summary>
    private GameObject Player2 = null;

    [SerializeField]
    private GameObject PauseScreen;
    [SerializeField]
    private Button ToMainMenuBtn;
    [SerializeField]
    private Button ResetInGameBtn;
    [SerializeField]
    private Button MuteMusicBtn;

    [SerializeField]
    private GameObject PrepareScreen;

    [SerializeField]
    private GameObject SettingsScreen;

    [SerializeField]
    private GameObject PlayerNScreen;
    [SerializeField]
    private TextMeshProUGUI PlayerNTxt;
    /// <summary>
    /// Player1Selected turns true once player 1 has confirmed with the player button,
    /// Player2Selected once player 2 has clicked any character.
    /// </summary>
    private bool Player1Selected = false, Player2Selected = false;
    private SetCharacter SetPlayerCharacter;

    [SerializeField]
    private Slider TimeToPlaySl;
    [SerializeField]
    private Button ResumeSettingsBtn, PlayerNBtn;

    [SerializeField]
    private TextMeshProUGUI CountDown;

    [SerializeField]
    private List<GameObject> CharactersInGameGO = new List<GameObject>();
    [SerializeField]
    private List<TextMeshProUGUI> PlayersPointsTxt = new List<TextMeshProUGUI>();

    [SerializeField]
    private List<GameObject> CharactersSlidersGO = new List<GameObject>();
    [SerializeField]
    private List<TextMeshProUGUI> PointsTxt = new List<TextMeshProUGUI>();
    [SerializeField]
    private List<TextMeshProUGUI> PlayersNameTxt = new List<TextMeshProUGUI>();
    [SerializeField]
    private List<GameObject> WinsGO = new List<GameObject>();
    /// <summary>
    /// Next free slot on the end screen; SetPlayersEndData advances it and ResetPlayersEndDate
    /// returns it to 0.
    /// </summary>
    private int PlayerIndex = 0;

    [SerializeField]
    private GameObject EndScreen;
    [SerializeField]
    private Button ResetBtn;

    /// <summary>
    /// Match length in seconds; the slider writes whole minutes times 60.
    /// </summary>
    private int TimeToPlay = 60;

    /// <summary>
    /// Degrees the timer arrow turns per second of play, so a full match sweeps 360 degrees. It
    /// stays 0 until GetTimeToPlay or SetTimeToPlay computes it.
    /// </summary>
    private float ArrowRate;

    [SerializeField]
    private RawImage ChocolateWaveRImg1, ChocolateWaveRImg2;
    /// <summary>
    /// Local y of a wave image at zero saturation; the saturation setters map 0..100 linearly from
    /// here up to 0.
    /// </summary>
    private float ChocolateWaveBottomPosition = -170;

    [SerializeField]
    private Transform TimersArrow;

    [SerializeField]
    private List<Image> BonusesImg1, BonusesImg2;

    [SerializeField]
    private Text CupcakesTxt1, CupcakesTxt2;

    private int PlayerID = 0;

    private CakePartyManagerLocal cakePartyManager;

    void Start()
    {
        SetPlayerCharacter = SetPlayer1Character;

        TimeToPlaySl.onValueChanged.AddListener(delegate
        {
            SliderSwipe.Play();
            // The slider value is truncated to whole minutes before scaling, e.g. 2.7 becomes 2
            // and gives 120 seconds.
            TimeToPlay = (int)TimeToPlaySl.value * 60;
            // Index 1 picks the second TextMeshProUGUI under the slider, the one used as the
            // minutes label.
            TimeToPlaySl.GetComponentsInChildren<TextMeshProUGUI>()[1].text = (TimeToPlay / 60).ToString() + " минут";

        });

        ResumeSettingsBtn.onClick.AddListener(delegate
        {
            SettingsScreen.SetActive(false);
            PlayerNScreen.SetActive(true);
            ButtonClick.Play();
        });
        PlayerNBtn.onClick.AddListener(delegate
        {
            // Nothing happens until player 1 has chosen a character.
            if(Player1SelectedID != -1 || Player2Selected)
            {
                // First confirmed press: player 1 is locked in and later character clicks go to
                // player 2. While player 2 has not picked yet, further presses land here again and
                // only repeat this switch.
                if (Player1SelectedID > -1 && Player2Selected == false)
                {
                    if(Player1Selected == false && Player2 == null)
                    {
                        Player2 = Instantiate(PlayerPrefab);
                    }
                    Player1Selected = true;
                    SetPlayerCharacter = SetPlayer2Character;
                    PlayerNTxt.text = "Игрок 2";
                    PlayerNBtn.GetComponentInChildren<TextMeshProUGUI>().text = "Начать";
                }
                else
                {   
                    // Second stage: player 2 has picked, so the session starts, the screens and
                    // labels are put back for the next round and the countdown begins.
                    cakePartyManager.StartGameSession();
                    SettingsScreen.SetActive(true);
                    PlayerNScreen.SetActive(false);
                    PlayerNTxt.text = "Игрок 1";
                    PlayerNBtn.GetComponentInChildren<TextMeshProUGUI>().text = "Продолжить";

                    StartCoroutine(CountDownToStart());
                    Winding.pitch = 1f;
                }
                ButtonClick.Play();
            }
        });

        #region CharactersButtons Initialize
        // Each button passes its fixed list index 0..5, so CharactersImg needs six entries.
        CharactersImg[0].GetComponent<Button>().onClick.AddListener(delegate
        {
            SetCharacterSelection(0);
        });
        CharactersImg[1].GetComponent<Button>().onClick.AddListener(delegate
        {
            SetCharacterSelection(1);
        });
        CharactersImg[2].GetComponent<Button>().onClick.AddListener(delegate
        {
            SetCharacterSelection(2);
        });
        CharactersImg[3].GetComponent<Button>().onClick.AddListener(delegate
        {
            SetCharacterSelection(3);
        });
        CharactersImg[4].GetComponent<Button>().onClick.AddListener(delegate
        {
            SetCharacterSelection(4);
        });
        CharactersImg[5].GetComponent<Button>().onClick.AddListener(delegate
        {
            SetCharacterSelection(5);
        });
        #endregion

        #region StateScreen Initialize
        ToMainMenuBtn.onClick.AddListener(delegate
        {
            ButtonClick.Play();
            SceneManager.LoadScene("StartMenu");
        });
        ResetInGameBtn.onClick.AddListener(delegate
        {
            ButtonClick.Play();
            PauseScreen.SetActive(false);
            cakePartyManager.ResetGameSession(true);
        });
        MuteMusicBtn.onClick.AddListener(delegate
        {
            ButtonClick.Play();
            cakePartyManager.MuteMusic();
        });
        #endregion
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate Time.deltaTime returns the fixed step, so each wave scrolls
        // horizontally by one texture width per second of game time; the modulo wraps x back into
        // 0..1.
        float WavePosX = ChocolateWaveRImg1.uvRect.x + Time.deltaTime;
        ChocolateWaveRImg1.uvRect = new Rect(WavePosX % 1f, 0f, 1f, 0.98f);
        WavePosX = ChocolateWaveRImg2.uvRect.x + Time.deltaTime;
        ChocolateWaveRImg2.uvRect = new Rect(WavePosX % 1f, 0f, 1f, 0.98f);

        // CountingDown sets the size to 150, and this shrinks it by 1.5 per fixed step: 100 steps,
        // two seconds at a 0.02-second step, until it reaches 0 and stops.
        if(CountDown.fontSize > 0)
        {
            CountDown.fontSize -= 1.5f;
        }
    }

    private void Update()
    {
        // Escape toggles the pause screen, whose buttons were wired in Start.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            PauseScreen.SetActive(!PauseScreen.activeSelf);
        }
    }
    private void CountingDown(string Text)
    {
        CountDown.text = Text;
        CountDown.fontSize = 150;
    }

    private void SetCharacterSelection(int selection)
    {

        // A no-op when the clicked character is player 1's current pick, which also keeps player 2
        // from taking the same character.
        if (selection == Player1SelectedID)
            return;

        // Index 0 is the button's own Image, since GetComponentsInChildren includes the root, so
        // index 1 is the first child image, used as the highlight; all six are cleared before
        // repainting.
        CharactersImg[0].GetComponentsInChildren<Image>()[1].color = Color.white;
        CharactersImg[1].GetComponentsInChildren<Image>()[1].color = Color.white;
        CharactersImg[2].GetComponentsInChildren<Image>()[1].color = Color.white;
        CharactersImg[3].GetComponentsInChildren<Image>()[1].color = Color.white;
        CharactersImg[4].GetComponentsInChildren<Image>()[1].color = Color.white;
        CharactersImg[5].GetComponentsInChildren<Image>()[1].color = Color.white;

        // Once player 1 is locked in, their pick stays grey while player 2's highlight moves.
        if (Player1Selected)
        {
            CharactersImg[Player1SelectedID].GetComponentsInChildren<Image>()[1].color = SelectedColor;
        }

        CharactersImg[selection].GetComponentsInChildren<Image>()[1].color = SelectedColor;

        SetPlayerCharacter(selection);
    }

    public void ShowVignettePlayer1()
    {
        // The vignette is spawned as a child of the Mask found under the first child's Player1
        // object, so the names must match the hierarchy.
        Transform Mask = transform.GetChild(0).Find("Player1").Find("Mask");
        Instantiate(ChocolateVignette, Mask);
    }

    public void ShowVignettePlayer2()
    {
        Transform Mask = transform.GetChild(0).Find("Player2").Find("Mask");
        Instantiate(ChocolateVignette, Mask);
    }

    /// <summary>
    /// Returns to the state before any pick: highlights cleared, both flags off, player 1 id back
    /// to -1 and clicks routed to player 1 again. Player2 is left as is, so a later advance spawns
    /// no second copy.
    /// </summary>
    public void ResetCharacterSelection()
    {
        CharactersImg[0].GetComponentsInChildren<Image>()[1].color = Color.white;
        CharactersImg[1].GetComponentsInChildren<Image>()[1].color = Color.white;
        CharactersImg[2].GetComponentsInChildren<Image>()[1].color = Color.white;
        CharactersImg[3].GetComponentsInChildren<Image>()[1].color = Color.white;
        CharactersImg[4].GetComponentsInChildren<Image>()[1].color = Color.white;
        CharactersImg[5].GetComponentsInChildren<Image>()[1].color = Color.white;


        Player1Selected = false;
        Player2Selected = false;

        Player1SelectedID = -1;

        SetPlayerCharacter = SetPlayer1Character;
    }

    private void SetPlayer1Character(int CharacterID)
    {
        // Slot 0 is player 1 in the manager; the id is kept so the player button can advance and
        // the repaint can keep it marked.
        cakePartyManager.ChangePrepareCharacter(0, CharacterID);
        Player1SelectedID = CharacterID;
        Selected.Play();
    }
    private void SetPlayer2Character(int CharacterID)
    {
        // Slot 1 is player 2; only the flag is kept here, the id goes to the manager.
        cakePartyManager.ChangePrepareCharacter(1, CharacterID);
        Player2Selected = true;
        Selected.Play();
    }
    public int GetTimeToPlay()
    {
        // Recomputing here keeps the arrow rate in step with a slider change, e.g. 180 seconds
        // gives 2 degrees per second.
        ArrowRate = 360f / TimeToPlay;
        return TimeToPlay;
    }
    public void SetTimeToPlay(int timetoplay)
    {
        TimeToPlay = timetoplay;
        ArrowRate = 360f / TimeToPlay;
    }

    /// <summary>
    /// Fills the next end-screen slot: shows its panel, enables the child at CharacterID as that
    /// character's picture, and writes name, points and the win marker. Calls beyond the list
    /// length throw until ResetPlayersEndDate sets the index back.
    /// </summary>
    public void SetPlayersEndData(int CharacterID, string Name, int Points, bool Win = false)
    {
        CharactersSlidersGO[PlayerIndex].transform.parent.gameObject.SetActive(true);
        CharactersSlidersGO[PlayerIndex].transform.GetChild(CharacterID).gameObject.SetActive(true);
        PlayersNameTxt[PlayerIndex].text = Name;
        PointsTxt[PlayerIndex].text = Points.ToString();
        WinsGO[PlayerIndex].SetActive(Win);
        PlayerIndex++;
    }

    public void ResetPlayersEndDate()
    {
        for (int x = 0; x < CharactersSlidersGO.Count; x++)
        {
            // GetComponentsInChildren also returns the root itself, which is why the loop is
            // followed by re-enabling the root. It finds only active objects, so the parent is
            // hidden after it.
            foreach (Transform child in CharactersSlidersGO[x].transform.GetComponentsInChildren<Transform>())
            {
                child.gameObject.SetActive(false);
            }
            CharactersSlidersGO[x].transform.parent.gameObject.SetActive(false);
            // WinsGO is indexed by the same x, so it needs at least as many entries as
            // CharactersSlidersGO.
            WinsGO[x].SetActive(false);
            CharactersSlidersGO[x].SetActive(true);
        }
        PlayerIndex = 0;
    }

    public void ActiveResetButton()
    {
        // Shows the results reset button; its listener restarts with ResetGameSession(false),
        // while the pause screen's reset passes true.
        ResetBtn.gameObject.SetActive(true);
        ResetBtn.onClick.AddListener(delegate
        {
            cakePartyManager.ResetGameSession(false);
        });
    }

    public void ActiveTimeToPlaySlider()
    {
        TimeToPlaySl.gameObject.SetActive(true);
    }

    public void ShowHideEndScreen(bool State)
    {
        if (State)
        {
            // The results appear after a one-second delay; meanwhile ticking is muted and the end
            // text is shown at full size, then shrinks through FixedUpdate.
            StartCoroutine(ShowEndScreenDelay());
            Ticking.mute = true;
            CountDown.fontSize = 150;
            CountDown.text = "Конец!";
            Ring.Play();
        }
        else
            EndScreen.SetActive(State);
    }

    public void ShowHidePrepareScreen(bool State)
    {
        PrepareScreen.SetActive(State);
    }

    public void SetTimeLeft(int TimeLeftValue)
    {
        // Rotation is elapsed time times the rate around -Z: with 180 seconds and 120 left, 60
        // elapsed turns the arrow 120 degrees.
        TimersArrow.rotation = Quaternion.Euler(Vector3.back * (ArrowRate * (TimeToPlay - TimeLeftValue)));
    }

    public void SetSaturation1(int SaturationValue)
    {
        // Example: 50 gives -170 + 50*170/100 = -85, 100 gives 0 and 0 stays at -170; the product
        // is a float, so nothing is truncated.
        ChocolateWaveRImg1.transform.localPosition = Vector3.up * (ChocolateWaveBottomPosition + ((SaturationValue * Mathf.Abs(ChocolateWaveBottomPosition))/100));
    }
    public void SetSaturation2(int SaturationValue)
    {
        ChocolateWaveRImg2.transform.localPosition = Vector3.up * (ChocolateWaveBottomPosition + ((SaturationValue * Mathf.Abs(ChocolateWaveBottomPosition)) / 100));
    }
    public void SetCupcakes1(int CupcakesValue)
    {
        CupcakesTxt1.text = CupcakesValue.ToString();
    }
    public void SetCupcakes2(int CupcakesValue)
    {
        CupcakesTxt2.text = CupcakesValue.ToString();
    }

    public void ResetPlayersPointsList(int PlayersCount)
    {
        // Hides every in-game points panel and the first six children of each, one per character,
        // so SetPlayerPoints can show a single one.
        for (int x = 0; x < CharactersInGameGO.Count; x++)
        {
            CharactersInGameGO[x].transform.parent.gameObject.SetActive(false);

            for (int y = 0; y < 6; y++)
            {
                CharactersInGameGO[x].transform.GetChild(y).gameObject.SetActive(false);
            }
        }
    }
    public void SetPlayerPoints(int ID, int CharacterID, int Points)
    {
        // ID chooses the panel and CharacterID the child picture to show.
        CharactersInGameGO[ID].transform.parent.gameObject.SetActive(true);
        CharactersInGameGO[ID].transform.GetChild(CharacterID).gameObject.SetActive(true);
        PlayersPointsTxt[ID].text = Points.ToString();
    }

    public void SetBonusActive1( int bonus )
    {
        // Clearing first leaves at most one bonus icon visible; bonus must be a valid index into
        // the list.
        ResetBonuses1();
        BonusesImg1[bonus].enabled = true;
    }
    public void SetBonusActive2(int bonus)
    {
        ResetBonuses2();
        BonusesImg2[bonus].enabled = true;
    }

    public void ResetBonuses1()
    {
        for (int x = 0; x < BonusesImg1.Count; x++)
            BonusesImg1[x].enabled = false;
    }
    public void ResetBonuses2()
    {
        for (int x = 0; x < BonusesImg2.Count; x++)
            BonusesImg2[x].enabled = false;
    }

    #region Coroutines
    /// <summary>
    /// Runs four one-second ticks: 3, 2 and 1 each play the winding sound at a rising pitch. On 0
    /// the start text shows, the manager begins the game and ticking is unmuted, about three
    /// seconds after the player button.
    /// </summary>
    IEnumerator CountDownToStart()
    {
        int Count = 3;
        Winding.pitch = 1f;
        while (Count >= 0)
        {
            if(Count > 0)
            {
                CountingDown(Count.ToString());
                Winding.Play();
                Winding.pitch += 0.2f;
            }
            else
            {
                CountingDown("Начали!");
                cakePartyManager.BeginTheGame();
                EndWinding.Play();
                Ticking.mute = false;
            }
            Count--;
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator ShowEndScreenDelay()
    {
        // The results appear one second after the end text and ring, and the countdown text is
        // then cleared.
        yield return new WaitForSeconds(1);
        EndScreen.SetActive(true);
        CountDown.text = "";
    }
    #endregion

    public void SetPlayerOwnerID(int ID)
    {
        PlayerID = ID;
    }
    

    public void SetCakePartyManager(CakePartyManagerLocal CPM)
    {
        // Must be set before any button that uses the manager is clicked, because the Start
        // listeners read this field at click time. The results reset button is wired here as well.
        cakePartyManager = CPM;
        ResetBtn.onClick.AddListener(delegate
        {
            cakePartyManager.ResetGameSession(false);
            ButtonClick.Play();
        });
    }
}
