using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using V3 = UnityEngine.Vector3;

/// <summary>
/// Оперативное управление интерфейсом
/// </summary>
public class UICtrl : MonoBehaviour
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
    /// <summary>
    /// Все для подготовки игрока.
    /// </summary>
    [Header("Подготовка")]

    [SerializeField]
    private UnityEngine.UI.Button ReadyBtn;
    [SerializeField]
    private UnityEngine.UI.Button SelectRightBtn;
    [SerializeField]
    private UnityEngine.UI.Button SelectLeftBtn;
    [SerializeField]
    private List<UnityEngine.UI.Button> CharactersBtns = new List<UnityEngine.UI.Button>();
    [SerializeField]
    private List<GameObject> CharactersGO = new List<GameObject>();
    [SerializeField]
    private List<GameObject> PlayersGO = new List<GameObject>();
    private int SelectedCharacter = 0;
    [SerializeField]
    private GameObject PrepareScreen;
    [SerializeField]
    private UnityEngine.UI.Slider TimeToPlaySl;
    [SerializeField]
    private GameObject PauseScreen;
    [SerializeField]
    private UnityEngine.UI.Button ToMainMenuBtn;
    [SerializeField]
    private UnityEngine.UI.Button ResetInGameBtn;
    [SerializeField]
    private UnityEngine.UI.Button MuteMusicBtn;

    [SerializeField]
    private GameObject StatusScreen;
    /// <summary>
    /// Все для меняющихся значений игрового процесса
    /// </summary>
    [Header("В игровом процессе")]

    [SerializeField]
    private GameObject ChocolateVignette;
    [SerializeField]
    private TextMeshProUGUI CountDown;
    [SerializeField]
    private RawImage ChocolateWaveRImg;
    [SerializeField]
    private Transform TimersArrow;
    [SerializeField]
    private List<Image> BonusesImg;

    [SerializeField]
    private List<GameObject> CharactersInGameGO = new List<GameObject>();
    [SerializeField]
    private List<TextMeshProUGUI> PlayersPointsTxt = new List<TextMeshProUGUI>();
    [SerializeField]
    private Text CupcakesTxt;
    /// <summary>
    /// Конец (сигнал - конец)
    /// </summary>
    [Header("Конец игры")]
    [SerializeField]
    private List<TextMeshProUGUI> PlayersNameTxt = new List<TextMeshProUGUI>();
    [SerializeField]
    private List<GameObject> CharactersSlidersGO = new List<GameObject>();
    [SerializeField]
    private List<TextMeshProUGUI> PointsTxt = new List<TextMeshProUGUI>();
    [SerializeField]
    private List<GameObject> WinsGO = new List<GameObject>();
    private int PlayerIndex = 0;

    [SerializeField]
    private GameObject EndScreen;
    [SerializeField]
    private UnityEngine.UI.Button ResetBtn;

    private int TimeToPlay = 60;
    private float ArrowRate;

    private float ChocolateWaveBottomPosition = -170;

    CakePartyManager cakePartyManager;
    private int PlayerID;
    private void Start()
    {
        TimeToPlaySl.onValueChanged.AddListener(delegate {
            SliderSwipe.Play();
            // The slider value is whole minutes and is stored as seconds. Example: a slider value
            // of 3 gives 180. The label reads child text index 1, so the slider needs at least two
            // TextMeshProUGUI children.
            TimeToPlay = ((int)TimeToPlaySl.value)*60;
            TimeToPlaySl.GetComponentsInChildren<TextMeshProUGUI>()[1].text = (TimeToPlay / 60).ToString()+" минут";
        });
        SelectRightBtn.onClick.AddListener(delegate {
            SelectCharacter(1);
        });
        SelectLeftBtn.onClick.AddListener(delegate {
            SelectCharacter(-1);
        });

        ToMainMenuBtn.onClick.AddListener(delegate {
            ButtonClick.Play();
            cakePartyManager.DisconnectAtAll();
            UnityEngine.SceneManagement.SceneManager.LoadScene("StartMenu");
        });
        MuteMusicBtn.onClick.AddListener(delegate {
            ButtonClick.Play();
            cakePartyManager.MuteMusic();
        });
    }
    /// <summary>
    /// Анимация шоколада и отсчета.
    /// </summary>
    private void FixedUpdate()
    {
        // Scrolls the wave texture horizontally. The modulo keeps the offset in the range [0,1),
        // so the float does not grow without bound. The 0.98 height crops the texture vertically.
        float WavePosX = ChocolateWaveRImg.uvRect.x + Time.deltaTime;
        ChocolateWaveRImg.uvRect = new Rect(WavePosX % 1, 0, 1, 0.98f);
        // The label shrinks 1.5 points per physics step after CountingDown or the end text resets
        // it to 150. It stops at zero or just below, so the text disappears on its own.
        if(CountDown.fontSize > 0)
        {
            CountDown.fontSize -= 1.5f;
        }
    }
    /// <summary>
    /// Существует для скрытия меню паузы по кнопке.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles the pause screen, whatever state it is currently in.
            PauseScreen.SetActive(!PauseScreen.activeSelf);
        }
    }

    /// <summary>
    /// активируем UI (обычно, после прогрузки всех игроков)
    /// </summary>
    public void ActivateUI()
    {
        ReadyBtn.interactable = true;
        SelectLeftBtn.interactable = true;
        SelectRightBtn.interactable = true;
    }

    /// <summary>
    /// Игрок выбирает персонажа
    /// </summary>
    private void SelectCharacter(int dir)
    {
        Selected.Play();
        CharactersGO[SelectedCharacter].SetActive(false);
        CharactersBtns[SelectedCharacter].gameObject.SetActive(false);
        SelectedCharacter = SelectedCharacter + dir;

        // The wrap bounds are fixed at 0..5, so CharactersGO and CharactersBtns need at least six
        // entries each.
        if (SelectedCharacter > 5)
        {
            SelectedCharacter = 0;
        }
        else if (SelectedCharacter < 0)
        {
            SelectedCharacter = 5;
        }

        CharactersGO[SelectedCharacter].SetActive(true);
        CharactersBtns[SelectedCharacter].gameObject.SetActive(true);

    }
    /// <summary>
    /// Устанавливаем звезду готов победитель у игрока. id игрока.
    /// </summary>
    public void PlayerReady(int Playerid, bool state = true)
    {
        PlayersGO[Playerid].transform.GetChild(2).gameObject.SetActive(state);
    }

    /// <summary>
    /// Устнавливаем погоны победителя игрока
    /// </summary>
    /// <param name="ChosenId">ID Выбравшего</param>
    /// <param name="byServer">Флаг - выбран у игрока или с сервера</param>
    public void SetChoosen(int ChosenId, bool byServer = false)
    {
        for (int i = 0; i < CharactersBtns.Count; i++)
        {
            CharactersBtns[i].transform.GetChild(1).gameObject.SetActive(false);
        }
        CharactersBtns[ChosenId].transform.GetChild(1).gameObject.SetActive(true);
        if (byServer)
        {
            // SelectCharacter takes a step from the current index, so the step to ChosenId is passed.
            SelectCharacter(ChosenId - SelectedCharacter);
        }
    }
    /// <summary>
    /// Существует, лишь, для получения объекта на кнопки персонажей и готовности
    /// </summary>
    /// <param name="CPM">Объект сессии</param>
    public void SetCakePartyManager(CakePartyManager CPM)
    {
        cakePartyManager = CPM;
        CharactersBtns[0].onClick.AddListener(delegate {
            // The button index is tied to a fixed character order here: 0 Pinkie through 5
            // Rainbow. Reordering CharactersBtns changes which character is requested. Each call
            // to this method adds another set of listeners to the same buttons.
            cakePartyManager.ChangePrepareCharacterServerRpc(PlayerID, CakePartyManager.CharacterList.Pinkie);
            SetChoosen(0);
            ButtonClick.Play();
        });
        CharactersBtns[1].onClick.AddListener(delegate {
            cakePartyManager.ChangePrepareCharacterServerRpc(PlayerID, CakePartyManager.CharacterList.Twilight);
            SetChoosen(1);
            ButtonClick.Play();
        });
        CharactersBtns[2].onClick.AddListener(delegate {
            cakePartyManager.ChangePrepareCharacterServerRpc(PlayerID, CakePartyManager.CharacterList.Fluttershy);
            SetChoosen(2);
            ButtonClick.Play();
        });
        CharactersBtns[3].onClick.AddListener(delegate {
            cakePartyManager.ChangePrepareCharacterServerRpc(PlayerID, CakePartyManager.CharacterList.Applejack);
            SetChoosen(3);
            ButtonClick.Play();
        });
        CharactersBtns[4].onClick.AddListener(delegate {
            cakePartyManager.ChangePrepareCharacterServerRpc(PlayerID, CakePartyManager.CharacterList.Rarity);
            SetChoosen(4);
            ButtonClick.Play();
        });
        CharactersBtns[5].onClick.AddListener(delegate {
            cakePartyManager.ChangePrepareCharacterServerRpc(PlayerID, CakePartyManager.CharacterList.Rainbow);
            SetChoosen(5);
            ButtonClick.Play();
        });
        ReadyBtn.onClick.AddListener(delegate {
            cakePartyManager.PlayerReadyServerRpc(PlayerID);
            ButtonClick.Play();
        });

    }
    /// <summary>
    /// Просто отсчет до начала матча
    /// </summary>
    private IEnumerator CountDownToStart()
    {
        int Count = 3;
        Winding.pitch = 1;
        // The loop runs four one-second steps: 3, 2, 1, then the start text. The game begins only
        // on the last step. Winding pitch rises 0.2 per number, from 1 up to 1.6 after the third.
        while (Count >= 0)
        {
            if (Count > 0)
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
    /// <summary>
    /// Активация кнопки изменения времени
    /// </summary>
    public void ActiveTimeToPlaySlider()
    {
        TimeToPlaySl.gameObject.SetActive(true);
    }
    /// <summary>
    /// Перезапустить курутину измнения таймера и отсчета
    /// </summary>
    public void StartCountDown()
    {
        // Started by name so that ShowHidePrepareScreen can stop it with the same string.
        // StopCoroutine by name only finds coroutines that were started by name.
        StartCoroutine("CountDownToStart");
    }
    /// <summary>
    /// Сброс любых описаний игрока
    /// </summary>
    public void ResetPlayerDescriptions()
    {
        for (int i = 0; i < PlayersGO.Count; i++)
        {
            PlayersGO[i].SetActive(false);
            PlayerReady(i, false);
        }
    }
    /// <summary>
    /// Существует для настройки сети
    /// </summary>
    /// <param name="ID">Сетевой id игрока</param>
    public void SetPlayerOwnerID(int ID)
    {
        PlayerID = ID;
    }
    /// <summary>
    /// Активация кнопки ресет
    /// </summary>
    public void ActiveResetButton()
    {
        ResetInGameBtn.gameObject.SetActive(true);
        // Listeners are added and never removed here, so calling this more than once makes one
        // click reset the session several times.
        ResetInGameBtn.onClick.AddListener(delegate
        {
            PauseScreen.SetActive(false);
            cakePartyManager.ResetGameSession(true);
            Winding.pitch = 1;
            ButtonClick.Play();
        });
        ResetBtn.gameObject.SetActive(true);
        ResetBtn.onClick.AddListener(delegate
        {
            cakePartyManager.ResetGameSession(false);
            Winding.pitch = 1;
            ButtonClick.Play();
        });
    }
    /// <summary>
    /// Задаем Описание игроков до начала игры
    /// </summary>
    public void SetPlayerDescription(int Position, int ID, string Name, bool Active = true)
    {
        PlayersGO[Position].SetActive(Active);
        PlayersGO[Position].GetComponentsInChildren<TextMeshProUGUI>()[1].text = Name;
        if (Active)
        {
            // The network id is stored in the object name, and the leave button later recovers it
            // with int.Parse. Renaming this object elsewhere would break that parse.
            PlayersGO[Position].name = ID.ToString();
            SetPlayersDescriptionButtons(Position);
        }
    }
    /// <summary>
    /// Действие кнопки выхода
    /// </summary>
    public void SetPlayersDescriptionButtons(int Position)
    {
        // The listener is cleared first so that reusing a slot for another player does not keep
        // the old delete action.
        PlayersGO[Position].GetComponent<Button>().onClick.RemoveAllListeners();
        PlayersGO[Position].GetComponent<Button>().onClick.AddListener(delegate
        {
            // Position is captured by the closure, and the id is read at click time, so it follows
            // the slot's current name.
            cakePartyManager.DeletePlayer(int.Parse(PlayersGO[Position].name),true);
            ButtonClick.Play();
        });
    }
    /// <summary>
    /// UI подготавливления
    /// </summary>
    public void ShowHidePrepareScreen(bool State)
    {
        if (State == false)
        {
            // Hiding the prepare screen is what starts the match countdown. Showing it again mutes
            // ticking and cancels a countdown that is still running.
            StartCountDown();
        }
        else
        {
            Ticking.mute = true;
            StopCoroutine("CountDownToStart");
        }

        PrepareScreen.SetActive(State);
        StatusScreen.SetActive(true);
    }
    /// <summary>
    /// UI Конца
    /// </summary>
    public void ShowHideEndScreen(bool State)
    {
        if (State)
        {
            // The end screen appears after a one-second delay, so "Конец!" and the ring are seen
            // first. ShowEndScreenDelay then clears the text.
            StartCoroutine(ShowEndScreenDelay());
            Ticking.mute = true;
            CountDown.fontSize = 150;
            CountDown.text = "Конец!";

            Ring.Play();

        }
        else
        {
            EndScreen.SetActive(State);
        }
    }
    /// <summary>
    /// Спрятать интерфейс
    /// </summary>
    public void HideUI()
    {
        StatusScreen.SetActive(false);
        PrepareScreen.SetActive(false);
    }

    /// <summary>
    /// Выделяем что блокировка персоонажа 
    /// </summary>
    /// <param name="ID">ID персонажа</param>
    /// <param name="State">Показать состояние блокировки или нет</param>
    public void CharacterState(int ID, bool State, bool Choosen = false)
    {
        // The Choosen argument is not read. State true means the character is free to pick.
        CharactersBtns[ID].interactable = State;

        CharactersBtns[ID].GetComponentsInChildren<TextMeshProUGUI>()[0].text = State ? "Выбрать" : "Занято";


    }
    /// <summary>
    /// Восстановить интерактивость кнопок выбора
    /// </summary>
    public void ResetCharactersStates()
    {
            for (int i = 0; i < CharactersBtns.Count; i++)
        {
            CharactersBtns[i].interactable = true;
        }
    }

    /// <summary>
    /// Отмечает время конца игры. С помощью стрелки.
    /// </summary>
    /// <param name="TimeLeftValue">Время, оставшееся до конца.</param>
    public void SetTimeLeft(int TimeLeftValue)
    {
        // Turns the clock hand clockwise by elapsed seconds times ArrowRate. ArrowRate must
        // already be set by GetTimeToPlay or SetTimeToPlay. While it is still zero, the hand does
        // not move. Example: TimeToPlay 120 gives ArrowRate 3, and 30 seconds left gives 90
        // seconds elapsed, so the hand turns 270 degrees.
        TimersArrow.rotation = Quaternion.Euler(V3.back * (ArrowRate*(TimeToPlay - TimeLeftValue)));
    }

    /// <summary>
    /// Устанависает значение скольенияч шоколада. В данном случае мы меняем значения высоты картинки. Само же движение - это анимация картинки в FixedUpdate().
    /// </summary>
    public void SetSaturation(int SaturationValue)
    {
        //  0 - 100
        ChocolateWaveRImg.transform.localPosition = V3.up * (ChocolateWaveBottomPosition + SaturationValue * Mathf.Abs(ChocolateWaveBottomPosition)/100);
    }

    /// <summary>
    /// Устанавливает значения тортиков
    /// </summary>
    public void SetCupcakes(int CupcakesValue)
    {
        CupcakesTxt.text = CupcakesValue.ToString();
    }

    /// <summary>
    /// Очищает список очков.
    /// </summary>
    /// <param name="PlayersCount">Количество игроков, которое осталось.</param>
    public void ResetPlayersPointsList(int PlayersCount)
    {
        for(int i = 0, Length = CharactersInGameGO.Count; i < Length; i++)
        {
            CharactersInGameGO[i].transform.parent.gameObject.SetActive(false);
            // Each in-game slot is expected to have exactly six character children, one for each
            // index 0..5. PlayersCount is not used.
            for(int k = 0; k < 6; k++)
            {
                CharactersInGameGO[i].transform.GetChild(k).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Задает значения очков игрока
    /// </summary>
    /// <param name="ID">ID игрока</param>
    /// <param name="CharacterID">ID Персонажа</param>
    /// <param name="Points">Само значение очков</param>
    public void SetPlayerPoints(int ID,int CharacterID, int Points)
    {
        // Показывает Очки игрока
        CharactersInGameGO[ID].transform.parent.gameObject.SetActive(true);
        // Only one child is turned on here. Earlier icons stay visible until
        // ResetPlayersPointsList hides them.
        CharactersInGameGO[ID].transform.GetChild(CharacterID).gameObject.SetActive(true);
        // Задаем значения
        PlayersPointsTxt[ID].text = Points.ToString();
    }
    /// <summary>
    /// >Включает картинку бонуса болезни
    /// </summary>
    public void SetBonusActive(int bonus)
    {
        // Only one bonus image is shown at a time.
        ResetBonuses();
        BonusesImg[bonus].enabled = true;
    }
    /// <summary>
    /// Выключает картинку бонуса болезни
    /// </summary>
    public void ResetBonuses()
    {
        for (int i = 0; i < BonusesImg.Count; i++)
        {
            BonusesImg[i].enabled = false;
        }
    }
    /// <summary>
    /// Активация витиниета на весь экран
    /// </summary>
    public void ShowVignette()
    {
        Transform Mask = transform.GetChild(0).Find("Mask");
        // Each call adds a new vignette instance. Nothing here removes it.
        Instantiate(ChocolateVignette, Mask);
    }
    /// <summary>
    /// Конечный задает значения "конца" (победителя, количество очков)
    /// </summary>
    /// <param name="CharacterID">Id персонажа с максимум 3 победителями</param>
    /// <param name="Name">Имя игрока</param>
    /// <param name="Points">Его очков</param>
    /// <param name="Win">Победитель или нет</param>
    public void SetPlayersEndData(int CharacterID, string Name, int Points, bool Win = false)
    {
        //SET info
        CharactersSlidersGO[PlayerIndex].transform.parent.gameObject.SetActive(true);
        // PlayerIndex advances with each call, so entries fill slots in call order. More calls
        // than slots run past the end of the lists. ResetPlayersEndDate must run before each
        // results fill.
        CharactersSlidersGO[PlayerIndex].transform.GetChild(CharacterID).gameObject.SetActive(true);
        PlayersNameTxt[PlayerIndex].text = Name;
        PointsTxt[PlayerIndex].text = Points.ToString();
        WinsGO[PlayerIndex].SetActive(Win);
        //-------------
        PlayerIndex++;
    }
    /// <summary>
    /// СБрос слайдеров конечного экрана
    /// </summary>
    public void ResetPlayersEndDate()
    {
        for (int i = 0; i < CharactersSlidersGO.Count; i++)
        {

            // GetComponentsInChildren includes the root transform itself, so the slider object is
            // also hidden here and then shown again afterwards. It finds only active objects, so
            // the parent is hidden after it.
            Transform[] ChildTran = CharactersSlidersGO[i].transform.GetComponentsInChildren<Transform>();
            foreach (Transform child in ChildTran)
            {
                child.gameObject.SetActive(false);
            }
            CharactersSlidersGO[i].transform.parent.gameObject.SetActive(false);
            // WinsGO must have at least as many entries as CharactersSlidersGO.
            WinsGO[i].SetActive(false);

            CharactersSlidersGO[i].SetActive(true);
        }
        PlayerIndex = 0;
        // Index 0 must exist, so an empty CharactersSlidersGO throws here.
        CharactersSlidersGO[PlayerIndex].SetActive(true);
    }

    IEnumerator ShowEndScreenDelay()
    {
        yield return new WaitForSeconds(1);
        EndScreen.SetActive(true);
        CountDown.text = "";
    }
    private void CountingDown(string Text)
    {
        CountDown.text = Text;
        CountDown.fontSize = 150;
    }
    /// <summary>
    /// На случай, если нужно получить время конца.
    /// </summary>
    /// <returns>таймеру игры</returns>
    public int GetTimeToPlay()
    {
        // Recomputes the degrees per second as a side effect, so the hand matches the current
        // slider value. TimeToPlay of zero would make this infinity, since the slider value times
        // 60 can be zero if the slider allows it.
        ArrowRate = 360f / TimeToPlay;
        return TimeToPlay;
    }
    /// <summary>
    /// Задает таймер времени игры. Только здесь.
    /// </summary>
    /// <param name="timetoplay">Время</param>
    public void SetTimeToPlay(int timetoplay)
    {
        TimeToPlay = timetoplay;
        // The same rate as in GetTimeToPlay. Example: 300 seconds gives 1.2 degrees per second, so
        // the hand makes one full turn over the match.
        ArrowRate = 360f / TimeToPlay;
    }

}
