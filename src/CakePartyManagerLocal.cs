using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The split-screen counterpart of CakePartyManager: registers the two players of one machine,
/// starts, times, ends and resets the round and counts the points, calling the UI and the players
/// directly instead of through RPCs.
/// </summary>
public class CakePartyManagerLocal : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> ChibiPrefabs;
    [SerializeField]
    private List<GameObject> PuffedPrefabs;

    [SerializeField]
    private GameObject ApplejackHat;

    /// <summary>
    /// The round's music. The local players have no music source of their own, so the manager
    /// plays, stops and mutes it.
    /// </summary>
    [SerializeField]
    private AudioSource Music;

    private List<Vector3> SpawnPoints = new List<Vector3>();

    private List<PlayerCtrlLocal> PlayersInGame = new List<PlayerCtrlLocal>();

    private List<int> PlayersPoints = new List<int>();
    private List<int> PlayersCharacters = new List<int>();

    private HatOfApplejackLocal hatOfApplejack;

    private UICtrlLocal PlayerUI;

    private int TimeLeft;

    //Start game section
    #region Start game session
    /// <summary>
    /// Runs in Awake so that the UI knows the manager and the spawn points are read before the
    /// players' Start registers them.
    /// </summary>
    private void Awake()
    {
        PlayerUI = FindObjectOfType<UICtrlLocal>();
        PlayerUI.SetCakePartyManager(this);

        PlayerUI.ActiveTimeToPlaySlider();
        PlayerUI.ActiveResetButton();

        Transform SpawnPointsObjects = GameObject.Find("SpawnPoints").transform;
        for (int i = 0; i < SpawnPointsObjects.childCount; i++)
        {
            // Points are read once and reshuffled each round.
            SpawnPoints.Add(SpawnPointsObjects.GetChild(i).position);
        }
    }

    /// <summary>
    /// Called by the UI's start button once both players have chosen. The countdown is started by
    /// the UI, which calls BeginTheGame at its end.
    /// </summary>
    public void StartGameSession()
    {
        for (int i = 0; i < PlayersPoints.Count; i++)
        {
            PlayersPoints[i] = 0;
        }
        UpdatePointsData();

        ShowHidePrepareScreen(false);

        // Fisher-Yates shuffle. Index 0 still takes part through swaps with j = 0. There must be
        // at least as many spawn points as players, or SpawnPoints[i] below goes out of range.
        for (int i = SpawnPoints.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);

            Vector3 tmpPoint = SpawnPoints[j];
            SpawnPoints[j] = SpawnPoints[i];
            SpawnPoints[i] = tmpPoint;
        }

        for (int i = 0; i < PlayersInGame.Count; i++)
        {
            PlayersInGame[i].SetPlayerPosition(SpawnPoints[i]);
            ChangeCharacter((CakePartyManager.CharacterList)PlayersCharacters[i], PlayersInGame[i]);
        }
    }

    /// <summary>
    /// Called by the UI when its countdown reaches "Начали!".
    /// </summary>
    public void BeginTheGame()
    {
        TimeLeft = PlayerUI.GetTimeToPlay();

        // Started by name so that StopCoroutine("TimeLeftCounter") in ResetGameSession can stop
        // it.
        StartCoroutine("TimeLeftCounter");

        for (int i = 0; i < PlayersInGame.Count; i++)
        {
            PlayersInGame[i].ActivatePlayer();
        }

        Music.Play();
    }

    private void EndGameSession()
    {
        int WinPoints = 0;

        // WinPoints starts at 0, so ties all count as wins, and all-zero points make both players
        // winners.
        for (int i = 0; i < PlayersPoints.Count; i++)
        {
            if (PlayersPoints[i] > WinPoints)
            {
                WinPoints = PlayersPoints[i];
            }
        }

        PlayerUI.ShowHideEndScreen(true);

        for (int i = 0; i < PlayersPoints.Count; i++)
        {
            // The players are named as the UI's player screen names them: "Игрок 1", "Игрок 2".
            if (PlayersPoints[i] == WinPoints)
            {
                PlayerUI.SetPlayersEndData(PlayersCharacters[i], "Игрок " + (i + 1).ToString(), PlayersPoints[i], true);
            }
            else
            {
                PlayerUI.SetPlayersEndData(PlayersCharacters[i], "Игрок " + (i + 1).ToString(), PlayersPoints[i]);
            }
        }

        for (int i = 0; i < PlayersInGame.Count; i++)
        {
            PlayersInGame[i].ActivatePlayer(true);
        }

        Music.Stop();
    }

    public void ResetGameSession(bool endGame)
    {
        // Only a forced end stops the timer. A normal end has already counted down to 0.
        if (endGame)
        {
            StopCoroutine("TimeLeftCounter");
            TimeLeft = 0;
        }

        ShowHidePrepareScreen(true);

        PlayerUI.ResetCharacterSelection();

        if (hatOfApplejack != null)
        {
            Destroy(hatOfApplejack.gameObject);
        }

        for (int i = 0; i < PlayersInGame.Count; i++)
        {
            PlayersPoints[i] = 0;
        }
        UpdatePointsData();

        RemoveObstacles();
    }

    #endregion
    //End game section

    /// <summary>
    /// Player 1 registers from the scene at start and player 2 when the UI creates it, so the IDs
    /// are 0 and 1.
    /// </summary>
    public int RegistNewPlayer(PlayerCtrlLocal Player)
    {
        // PlayersInGame, PlayersPoints and PlayersCharacters are parallel lists indexed by player
        // ID.
        PlayersInGame.Add(Player);
        int currentPlayerID = PlayersInGame.Count - 1;

        PlayersPoints.Add(0);
        // A placeholder: the UI doesn't let the round start before each player has chosen, which
        // overwrites it through ChangePrepareCharacter.
        PlayersCharacters.Add(currentPlayerID);

        return currentPlayerID;
    }

    /// <summary>
    /// Called by the UI's portrait buttons with player 0 or 1. The UI itself keeps player 2 from
    /// taking player 1's character.
    /// </summary>
    public void ChangePrepareCharacter(int Player, int Character)
    {
        PlayersCharacters[Player] = Character;
    }

    #region Game Session Ctrls

    void UpdatePointsData()
    {
        PlayerUI.ResetPlayersPointsList(PlayersPoints.Count);

        for (int i = 0; i < PlayersPoints.Count; i++)
        {
            PlayerUI.SetPlayerPoints(i, PlayersCharacters[i], PlayersPoints[i]);
        }
    }

    private void UpdateTimeLeft(int TimeLeftValue)
    {
        PlayerUI.SetTimeLeft(TimeLeftValue);
    }

    private void ShowHidePrepareScreen(bool State)
    {
        Music.Stop();

        for (int i = 0; i < PlayersInGame.Count; i++)
        {
            PlayersInGame[i].ActivatePlayer(true);
        }

        PlayerUI.ShowHidePrepareScreen(State);
        PlayerUI.ShowHideEndScreen(false);

        PlayerUI.ResetPlayersEndDate();
    }

    private void RemoveObstacles()
    {
        foreach (GameObject Go in GameObject.FindGameObjectsWithTag("Obstacle"))
        {
            Destroy(Go);
        }
    }

    /// <summary>
    /// The player's children 0 and 1 (its chibi and puffed models, where PushPlayer looks for
    /// "Sneeze" and the hat for the head) are replaced by the chosen character's models. A player
    /// playing Applejack also gets the hat.
    /// </summary>
    private void ChangeCharacter(CakePartyManager.CharacterList Character, PlayerCtrlLocal Player)
    {
        // Both old models are taken before either is replaced: Destroy waits for the end of the
        // frame, so until then the old chibi would sit at index 1.
        GameObject OldChibi = Player.transform.GetChild(0).gameObject;
        GameObject OldPuffed = Player.transform.GetChild(1).gameObject;

        GameObject Chibi = CakePartyManager.ReplaceModel(OldChibi, 0, ChibiPrefabs[(int)Character]);
        GameObject Puffed = CakePartyManager.ReplaceModel(OldPuffed, 1, PuffedPrefabs[(int)Character]);
        Player.SetCharacterModels(Chibi, Puffed);

        if (Character == CakePartyManager.CharacterList.Applejack)
        {
            hatOfApplejack = Instantiate(ApplejackHat).GetComponent<HatOfApplejackLocal>();
            hatOfApplejack.SetToPlayerOwner(Player.transform);
        }
    }

    public void MuteMusic()
    {
        Music.mute = !Music.mute;
    }

    public void AddPointsToPlayer(int ID, int Points)
    {
        PlayersPoints[ID] += Points;

        UpdatePointsData();
    }

    #endregion

    #region Hat of Applejack handler

    public void MakeHitToHat(Vector3 HitPosition)
    {
        if (hatOfApplejack == null)
            return;

        hatOfApplejack.MakeHit(HitPosition);
    }

    public void ThrowHatAccidently()
    {
        if (hatOfApplejack == null)
            return;

        // The integer Random.Range excludes its upper bound, so each axis is -1, 0 or 1 and the
        // factor is 5 to 29. The direction can come out as the zero vector.
        Vector3 TorqueForce = new Vector3(Random.Range(-1, 2), Random.Range(-1, 2), Random.Range(-1, 2)) * Random.Range(5, 30) * 1000;
        Vector3 DirectionForce = new Vector3(Random.Range(-1, 2), Random.Range(-1, 2), Random.Range(-1, 2));

        hatOfApplejack.ThrowHatAway(hatOfApplejack.transform.position, DirectionForce, TorqueForce);
    }

    #endregion

    /// <summary>
    /// Shows the current value, waits a second, then decrements. A start of 3 shows 3, 2, 1, 0
    /// and then ends the round.
    /// </summary>
    IEnumerator TimeLeftCounter()
    {
        while (TimeLeft > 0)
        {
            UpdateTimeLeft(TimeLeft);

            yield return new WaitForSeconds(1);

            TimeLeft--;

            if (TimeLeft <= 0)
            {
                UpdateTimeLeft(TimeLeft);
                EndGameSession();
            }
        }
    }
}
