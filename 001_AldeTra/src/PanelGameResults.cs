/*
 * Shows the end-of-match screen from a GameResultVO stored as JSON under the PlayerPrefs key
 * "gameResults". Start parses it and starts CriarResults, which adds one row per player in
 * finishing order and records which animal the local player used. GoToRewards then switches to the
 * rewards view, animates XP and trophy gains from the player's stored values, and only afterwards
 * applies gains, keys, level-up and rank-up to Core.main.player. GoToLobby and PlayAgain rejoin
 * the "main" room and load the Menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using AldeTra;
using TMPro;
using UnityEngine.UI;

public class PanelGameResults : MonoBehaviour
{
    public GameObject prefab_playerResult, content_results;
    public GameResultVO gameResults;
    public TextMeshProUGUI txt_rank;
    public PlayerSettings playerSettings;
    public GameObject results, rewards;

    public TextMeshProUGUI txt_nome, txt_animal, txt_nivel, txt_rank_trofeus;
    public TextMeshProUGUI txt_xp, txt_trofeus, txt_xp_extra, txt_trofeus_extra;
    public Image barra_xp, barra_trofeus, img_rank;
    public GameObject content_animal, content_rewards, prefab_reward;
    public Animator fundoPreto;
    public Sprite[] btns;
    /// <summary>
    /// Character index of the local player's animal, filled by CriarResults and used by GoToRewards
    /// for its name and skin; stays 0 if the player's id is not among the results.
    /// </summary>
    public int id_animal;
    public Animator anim, anim_rewards;
    /// <summary>
    /// Set at the end of GoToRewards; the next left click clears it and raises the rewards animator
    /// speed to 10.
    /// </summary>
    public bool waiting;

    private void Start ()
    {

        gameResults = JsonUtility.FromJson<GameResultVO>(PlayerPrefs.GetString("gameResults"));
       
        AudioManager.audio.PlayMusicaMenu();
        // GetPlayerRank gives a zero-based position, so 1 is added: a result of 0 shows "You are
        // #1 !".
        txt_rank.text = "You are #" + (gameResults.GetPlayerRank(Core.main.player.id) + 1) + " !";
        Core.Instance.internetBad.SetActive(false);
        fundoPreto.gameObject.SetActive(true);
        fundoPreto.Play("fadeOut", 0, 0);
        fundoPreto.speed = 0.5f;
        // Hides the overlay after one second, once the half-speed fade has had time to play.
        Invoke("DesativarFundoPreto", 1f);
        StartCoroutine("CriarResults");
            
    }

    public void DesativarFundoPreto ()
    {
        fundoPreto.gameObject.SetActive(false);
    }

    private void Update ()
    {
        if(waiting)
        {
            if(Input.GetMouseButtonDown(0))
            {
                anim_rewards.speed = 10;
                waiting = false;
            }
        }
    }

    public IEnumerator CriarResults ()
    {
        // The first row waits one second and each further row 0.2 seconds, so rows appear one by
        // one before the continue animation plays.
        yield return new WaitForSeconds(1f);
        Debug.Log(PlayerPrefs.GetString("gameResults"));
        // Sorting by lugar gives finishing order whatever order the results list arrives in.
        List<PlayerResultVO> players = gameResults.results.OrderBy(p => p.lugar).ToList();
        for (int i = 0; i < players.Count; i++)
        {
            GameObject child = Instantiate(prefab_playerResult, content_results.transform);
            child.GetComponent<PlayerResults>().SetResults(players[i], Core.main.moss.GetSkinModel(players[i].skin, players[i].character));
            if (players[i].id == Core.main.player.id)
            {
                id_animal = players[i].character;
            }
            yield return new WaitForSeconds(0.2f);
        }

        anim.Play("AnimPanelResultsContinue", 0, 0);
    }

    public void GoToRewards()
    {
        results.SetActive(false);
        rewards.SetActive(true);
        txt_nome.text = Core.main.player.name;
        txt_animal.text = Core.main.player.animalStats[id_animal].name.ToUpper();
        txt_nivel.text = Core.main.player.nivel + string.Empty;
        txt_rank_trofeus.text = Core.main.player.rank + string.Empty;
        GameObject model = Instantiate(Core.main.moss.GetSkinModel(Core.main.player.animals[id_animal].selec_skin, id_animal), content_animal.transform, false);
        model.GetComponent<MudarOutline>().OutlineFino();
        img_rank.sprite = Manager.manager.GetIconRank(Core.main.player.rank);

        // These texts and lerps start from the player's stored XP and trophies, which is why the
        // gains are only added to Core.main.player further down.
        txt_xp.text = Core.main.player.xp + "/" + Manager.manager.GetLevelUpMax(Core.main.player.nivel);
        if (gameResults.xp != 0)
        {
            txt_xp.GetComponent<LerpText>().SetLerp(Core.main.player.xp, Core.main.player.xp + gameResults.xp, Manager.manager.GetLevelUpMax(Core.main.player.nivel), Manager.manager.GetLevelUpMax(Core.main.player.nivel - 1), Manager.manager.GetLevelUpMax(Core.main.player.nivel + 1), true, 1f);
            txt_xp_extra.GetComponent<LerpText>().SetLerp(0, gameResults.xp, 1f);
            txt_xp_extra.GetComponent<LerpText>().SetPreffix("+");
        }
        else
        {
            txt_xp_extra.text = "0";
        }

        txt_trofeus.text = Core.main.player.trofeus + "/" + Manager.manager.GetTrofeusMax(Core.main.player.rank);

        if (gameResults.trofeus != 0)
        {
            txt_trofeus.GetComponent<LerpText>().SetLerp(Core.main.player.trofeus, Core.main.player.trofeus + gameResults.trofeus, Manager.manager.GetTrofeusMax(Core.main.player.rank), Manager.manager.GetTrofeusMax(Core.main.player.rank - 1), Manager.manager.GetTrofeusMax(Core.main.player.rank + 1), false, 2.5f);
            txt_trofeus_extra.GetComponent<LerpText>().SetLerp(0, gameResults.trofeus, 2.5f);

            if(gameResults.trofeus > 0)
            txt_trofeus_extra.GetComponent<LerpText>().SetPreffix("+");

            if(gameResults.trofeus < 0)
                txt_trofeus_extra.GetComponent<LerpText>().SetPreffix(string.Empty);
        }
        else
        {
            txt_trofeus_extra.text = "0";
        }

        // Removes reward entries left from an earlier call before new ones are created.
        foreach (Transform child in content_rewards.transform)
        {
            Destroy(child.gameObject);
        }

        // keys_collected is compared before this match's keys are added; when it has reached
        // max_keys and no rank keys were earned, the rank reward is created with noKeys set.
        if (Core.main.player.keys_collected >= Core.main.player.values.max_keys && gameResults.chaves <= 0)
        {
            CriarRewardChaves("RANK #" + (gameResults.GetPlayerRank(Core.main.player.id) + 1), gameResults.chaves, this.btns[0], false, true);
        }
        else
            CriarRewardChaves("RANK #" + (gameResults.GetPlayerRank(Core.main.player.id) + 1), gameResults.chaves, this.btns[0], false, false);

        Core.main.player.xp += gameResults.xp;
        Core.main.player.trofeus += gameResults.trofeus;
        // Every key source except wins goes into chaves_bau; win keys are kept apart in
        // chaves_bau_win.
        Core.main.player.chaves_bau += gameResults.chaves + gameResults.levelUp + gameResults.rankUp+gameResults.chaves_kills+gameResults.chaves_deaths;
        Core.main.player.chaves_bau_win += gameResults.chaves_win;
        Core.main.player.keys_collected += gameResults.chaves;
        Core.main.player.keys_win_collected += gameResults.chaves_win;

        if (gameResults.chaves_kills > 0)
        {
            CriarRewardChaves("KILLS", gameResults.chaves_kills, this.btns[0], true, false);
        }

        if (gameResults.chaves_deaths > 0)
        {
            CriarRewardChaves("NO DEATHS", gameResults.chaves_deaths, this.btns[0], true, false);
        }

        if (gameResults.chaves_win > 0)
        {
            CriarRewardChaves("WIN", gameResults.chaves_win, this.btns[1], false, false);
        }

        if (gameResults.levelUp > 0)
        {
            // The cap is read at the old level before nivel is incremented, so the excess carries
            // over: 180 XP plus 40 gained with a cap of 200 leaves 20 at the next level.
            Core.main.player.xp -= Manager.manager.GetLevelUpMax(Core.main.player.nivel);
            Core.main.player.nivel++;
            CriarRewardChaves("LEVEL UP", gameResults.levelUp, this.btns[0], true, false);

        }

        if (gameResults.rankUp > 0)
        {
            // Rank up only increments rank; the trophy count is not reduced.
            Core.main.player.rank++;
            CriarRewardChaves("RANK UP", gameResults.rankUp, this.btns[0], true, false);
            
        }

        waiting = true;
    }

    public void GoToLobby ()
    {
        Core.main.moss.JoinRoom("main", null);
        SceneManager.LoadScene("Menu");
    }

    public void PlayAgain ()
    {
        Core.main.moss.JoinRoom("main", null);
        // Storing playAgain = 1 in PlayerPrefs before loading Menu is the only difference from
        // GoToLobby.
        PlayerPrefs.SetInt("playAgain", 1);
        SceneManager.LoadScene("Menu");
    }

    public void CriarRewardChaves (string nome, int chaves, Sprite spr, bool bonus, bool noKeys)
    {
        // Each reward is a new prefab instance under content_rewards, set up through
        // BtnGameReward.SetReward.
        GameObject child =  Instantiate(prefab_reward, content_rewards.transform,false);
        child.GetComponent<BtnGameReward>().SetReward(nome, chaves, spr,bonus, noKeys);
    }
}
