/*
 * End-of-battle dialog showing the outcome, a best-record line, and retry, next and exit buttons.
 * OnInit wires the buttons and caches child objects, and OnShowSelf reads the shared Battle result
 * each time the dialog opens to choose the symbol, title and sound. Retry and next both need at
 * least one heart. At zero hearts they open a message box offering either an ad, whose completion
 * handler grants a heart and continues, or a jump to challenge mode. CheckNextLevel's code decides
 * whether moving to the next level is allowed and which tip explains a refusal.
 */
using UnityEngine;
using System.Collections.Generic;

class UIDialogBattleEnd : MyUIWidget
{
    private UIButton btnAgain;
    private UIButton btnNext;
    private UIButton btnExit;
    private UILabel labelTitle;
    private GameObject bestRecordRef;
    private UILabel labelBestRecord;
    private GameObject battleResultContainer;
    /// <summary>
    /// Maps outcomes to the text objects under BattleResult/Container. TriggerBomb has no entry of
    /// its own and reuses the GameOver object.
    /// </summary>
    private Dictionary<BattleResult, GameObject> battleResultSymbol;

    protected override bool OnInit(GameObject parent)
    {
        // The child paths below must exist in the prefab; a missing one makes FindChild return
        // null and the next lookup throw.
        if (!CreateByRes("UI/UIDialogBattleEnd", parent)) { return false; }

        btnAgain = wgInstance.transform.FindChild("BtnAgain").GetComponent<UIButton>();
        // EventDelegate.Set replaces any existing handlers instead of adding to them.
        EventDelegate.Set(btnAgain.onClick, OnClickBtnAgain);
        btnNext = wgInstance.transform.FindChild("BtnNext").GetComponent<UIButton>();
        EventDelegate.Set(btnNext.onClick, OnClickBtnNext);
        btnExit = wgInstance.transform.FindChild("BtnExit").GetComponent<UIButton>();
        EventDelegate.Set(btnExit.onClick, OnClickBtnExit);

        battleResultContainer = wgInstance.transform.FindChild("BattleResult/Container").gameObject;

        labelTitle = wgInstance.transform.FindChild("LabelTitle").GetComponent<UILabel>();

        bestRecordRef = wgInstance.transform.FindChild("BestRecordRef").gameObject;
        labelBestRecord = wgInstance.transform.FindChild("BestRecordRef/LabelBestRecord").GetComponent<UILabel>();

        battleResultSymbol = new Dictionary<BattleResult, GameObject>();
        battleResultSymbol.Add(BattleResult.TimeIsUp, wgInstance.transform.FindChild("BattleResult/Container/text_time_up").gameObject);
        battleResultSymbol.Add(BattleResult.GameOver, wgInstance.transform.FindChild("BattleResult/Container/text_game_over").gameObject);
        battleResultSymbol.Add(BattleResult.MissionClear, wgInstance.transform.FindChild("BattleResult/Container/text_mission_clear").gameObject);
        battleResultSymbol.Add(BattleResult.Complete, wgInstance.transform.FindChild("BattleResult/Container/text_complete").gameObject);

        return true;
    }

    private void OnClickBtnAgain()
    {
        // Zero or negative hearts block retry and offer the ad instead.
        if (DataMngr.GetInstance().playerInfo.heart <= 0)
        {
            ShowObtainHeartDialog(ViewAdsAction);
            return;
        }

        UIManager.GetInstance().uiWinEmbattle.HideSelf();
        // Retry always restarts in Match mode, whatever mode just ended. It begins at level load, so
        // the last try's pieces go and a fresh board is built.
        Battle.GetInstance().battleModeType = BattleModeType.Match;
        Game.GetInstance().ChangeState(GameStateEnum.Battle);
        HideSelf();
    }

    private void OnClickBtnNext()
    {
        // On the last country this shows ui_tips_09 before CheckNextLevel runs, which would return
        // 1 and pick the same key anyway.
        if (Battle.GetInstance().currentCountry.order == DataMngr.GetInstance().allCountryData.Count - 1)
        {
            UIManager.GetInstance().uiTips.ShowWithKey("ui_tips_09");
            return;
        }

        // Codes: 0 allowed, 1 last level, 2 hard mode not yet passed, 3 normal mode not yet
        // passed.
        int codeNext = CheckNextLevel();
        if (codeNext != 0)
        {
            string tipsKey = string.Empty;
            if (codeNext == 1)
            {
                tipsKey = "ui_tips_09";
            }
            else if (codeNext == 2)
            {
                tipsKey = "ui_tips_10";
            }
            else if (codeNext == 3)
            {
                //Can't skip level.
                tipsKey = "ui_tips_02";
            }
            UIManager.GetInstance().uiTips.ShowWithKey(tipsKey);
            return;
        }

        // currentCountry advances only once the next country's info shows; at zero hearts the ad
        // handler advances it.
        int orderCountry = Battle.GetInstance().currentCountry.order + 1;
        // Indexes by order + 1, which requires allCountryData to be ordered so that each entry's
        // index equals its order.
        CountryData nextCountry = DataMngr.GetInstance().allCountryData[orderCountry];

        if (DataMngr.GetInstance().playerInfo.heart <= 0)
        {
            ShowObtainHeartDialog(ViewAdsToNextLevelAction);
            return;
        }

        Battle.GetInstance().currentCountry = nextCountry;
        HideSelf();
        UIManager.GetInstance().uiDialogCountryInfo.ShowDialogCountryInfo(nextCountry);
    }

    private void OnClickBtnExit()
    {
        // Exit hides the embattle window before switching to Home.
        UIManager.GetInstance().uiWinEmbattle.HideSelf();
        Game.GetInstance().ChangeState(GameStateEnum.Home);
        HideSelf();
    }

    protected override void OnShowSelf()
    {
        // Places the mask one depth below this dialog's root panel, so it covers what lies behind
        // without covering the dialog.
        UIManager.GetInstance().uiMask.ShowWithDepth(uiObj.GetComponent<UIPanel>().depth - 1, null);

        //无限模式，屏蔽前进和重播
        if (Battle.GetInstance().battleMode is BattleModeSurvive)
        {
            btnAgain.gameObject.SetActive(false);
            btnNext.gameObject.SetActive(false);
        }
        else
        {
            btnAgain.gameObject.SetActive(true);
            btnNext.gameObject.SetActive(true);
            MyUtility.SetCommonButtonEnable(btnAgain);
            if (CheckNextLevel() == 0)
            {
                MyUtility.SetCommonButtonEnable(btnNext);
            }
            else
            {
                MyUtility.SetCommonButtonDisable(btnNext);
            }
        }

        // All symbols are hidden first, so a symbol from an earlier showing is not left visible.
        foreach (var symbol in battleResultSymbol)
        {
            symbol.Value.SetActive(false);
        }

        GameObject resultSymbol = null;
        // TriggerBomb and GameOver share the game-over symbol and sound but use different titles.
        if (Battle.GetInstance().battleResult == BattleResult.TriggerBomb)
        {
            resultSymbol = battleResultSymbol[BattleResult.GameOver];
            labelTitle.text = UIManager.GetInstance().myText.GetText("BattleResultTriggerBomb");
            AudioMngr.GetInstance().PlayBgAudio("sound_game_over", false);
        }
        else if (Battle.GetInstance().battleResult == BattleResult.GameOver)
        {
            resultSymbol = battleResultSymbol[BattleResult.GameOver];
            labelTitle.text = UIManager.GetInstance().myText.GetText("BattleResultGameOver");
            AudioMngr.GetInstance().PlayBgAudio("sound_game_over", false);
        }
        else if (Battle.GetInstance().battleResult == BattleResult.TimeIsUp)
        {
            resultSymbol = battleResultSymbol[BattleResult.TimeIsUp];
            labelTitle.text = UIManager.GetInstance().myText.GetText("BattleResultTimeIsUp");
            AudioMngr.GetInstance().PlayBgAudio("sound_game_over", false);
        }
        else if (Battle.GetInstance().battleResult == BattleResult.MissionClear)
        {
            resultSymbol = battleResultSymbol[BattleResult.MissionClear];
            labelTitle.text = UIManager.GetInstance().myText.GetText("BattleResultMissionClear");
            AudioMngr.GetInstance().PlayBgAudio("sound_mission_clear", false);

            // Only code 1, meaning the last country was cleared, opens the extra message, with
            // separate text for hard and normal mode.
            int codeResult = CheckNextLevel();
            if (codeResult == 1)
            {
                string tips = string.Empty;
               if(Battle.GetInstance().isHardMode)
               {
                   tips = UIManager.GetInstance().myText.GetText("mission_clear_tips1");
               }
               else
               {
                   tips = UIManager.GetInstance().myText.GetText("mission_clear_tips0");
               }

               UIManager.GetInstance().uiMsgBox.ShowWithAction(tips, null);
            }
        }
        else if (Battle.GetInstance().battleResult == BattleResult.Complete)
        {
            resultSymbol = battleResultSymbol[BattleResult.Complete];
            labelTitle.text = UIManager.GetInstance().myText.GetText("BattleResultComplete");
            AudioMngr.GetInstance().PlayBgAudio("sound_level_complete", false);
        }

        //显示最佳记录
        if ((Battle.GetInstance().battleMode is BattleModeMatch) && (Battle.GetInstance().battleMode as BattleModeMatch).isBestRecord)
        {
            NGUITools.SetActive(bestRecordRef, true);
            labelBestRecord.text = string.Format(UIManager.GetInstance().myText.GetText("ui_tips_14"), (Battle.GetInstance().battleMode as BattleModeMatch).Steps);
        }
        else
        {
            NGUITools.SetActive(bestRecordRef, false);
        }

        // A result with no branch above leaves every symbol hidden.
        if (resultSymbol != null)
        {
            resultSymbol.SetActive(true);
        }

        AudioMngr.GetInstance().PlayCommonAudio("sound_coin_move");
    }

    /// <summary>
    /// Checks run in order, so the last-level case wins: with 10 countries and a current order of 9
    /// the result is 1, whatever the passed counts. Hard mode compares against hardPassed and
    /// normal mode against normalPassed; an order greater than the passed value blocks, and an
    /// equal one is allowed.
    /// </summary>
    private int CheckNextLevel()
    {
        int codeResult = 0;

        if (Battle.GetInstance().currentCountry.order == DataMngr.GetInstance().allCountryData.Count - 1)
        {
            //Last level has been passed.
            codeResult = 1;
            return codeResult;
        }

        if (Battle.GetInstance().isHardMode && Battle.GetInstance().currentCountry.order > DataMngr.GetInstance().playerInfo.hardPassed)
        {
            //Hard Mode Can't skip Next Level.
            codeResult = 2;
            return codeResult;
        }

        if (!Battle.GetInstance().isHardMode && Battle.GetInstance().currentCountry.order > DataMngr.GetInstance().playerInfo.normalPassed)
        {
            //Normal mode Can't skip level.
            codeResult = 3;
            return codeResult;
        }

        return codeResult;
    }

    protected override void OnHideSelf()
    {
        // Stops any iTween on the dialog and hides the mask shown in OnShowSelf.
        iTween.Stop(wgInstance);
        UIManager.GetInstance().uiMask.HideSelf();
    }

    protected override bool OnRefresh()
    {
        return true;
    }

    protected override void OnFinish()
    {
    }

    /// <summary>
    /// Builds a two-button message box: the first button runs the given ad action, and the second
    /// gives up and goes to challenge mode.
    /// </summary>
    private void ShowObtainHeartDialog(EventDelegate.Callback _callback)
    {
        List<MsgStruct> btnBuffers = new List<MsgStruct>();

        MsgStruct _ads = new MsgStruct();
        _ads.btnStr = UIManager.GetInstance().myText.GetText("btn_ads");
        _ads.mCallBack = _callback;

        MsgStruct _skipToChallenge = new MsgStruct();
        _skipToChallenge.btnStr = UIManager.GetInstance().myText.GetText("btn_skiptochallenge");
        _skipToChallenge.mCallBack = SkipToChallengeMode;

        btnBuffers.Add(_ads);
        btnBuffers.Add(_skipToChallenge);

        UIManager.GetInstance().uiMsgBox.ShowWithStruct(UIManager.GetInstance().myText.GetText("ui_tips_06"), btnBuffers);
    }


    private void ViewAdsAction()
    {
        MyAds.myAds.PlayAds(HandleToBattle);
    }

    /// <summary>
    /// After a completed ad, grants one heart, closes this dialog and the embattle window if open,
    /// and restarts in Match mode, as retry does. Otherwise it shows ui_tips_22.
    /// </summary>
    private void HandleToBattle(bool _complete)
    {
        if (_complete)
        {
            Debug.Log("The ad was successfully shown.");

            DataMngr.GetInstance().ChangePlayerHeart(1);
            HideSelf();
            if (UIManager.GetInstance().uiWinEmbattle.IsOpen())
            {
                UIManager.GetInstance().uiWinEmbattle.HideSelf();
            }
            Battle.GetInstance().battleModeType = BattleModeType.Match;
            Game.GetInstance().ChangeState(GameStateEnum.Battle);
        }
        else
        {
            Debug.LogError("The ad failed or skipped to be shown.");
            UIManager.GetInstance().uiMsgBox.ShowWithAction(UIManager.GetInstance().myText.GetText("ui_tips_22"), null);
        }
    }

    private void ViewAdsToNextLevelAction()
    {
        MyAds.myAds.PlayAds(HandleToNextLevelInfo);
    }

    /// <summary>
    /// Advances currentCountry to the next country and shows its info.
    /// </summary>
    private void HandleToNextLevelInfo(bool _complete)
    {
        if (_complete)
        {
            Debug.Log("The ad was successfully shown.");
            // The heart is granted before advancing. A failed or skipped ad leaves currentCountry
            // unchanged.
            DataMngr.GetInstance().ChangePlayerHeart(1);
            Battle.GetInstance().currentCountry = DataMngr.GetInstance().allCountryData[Battle.GetInstance().currentCountry.order + 1];
            HideSelf();
            UIManager.GetInstance().uiDialogCountryInfo.ShowDialogCountryInfo(Battle.GetInstance().currentCountry);
        }
        else
        {
            Debug.LogError("The ad failed or skipped to be shown.");
            UIManager.GetInstance().uiMsgBox.ShowWithAction(UIManager.GetInstance().myText.GetText("ui_tips_22"), null);
        }
    }

    /// <summary>
    /// Closes the dialog, returns to Home, then opens the challenge info dialog on top of the home
    /// window shown by the Home state.
    /// </summary>
    private void SkipToChallengeMode()
    {
        HideSelf();
        Game.GetInstance().ChangeState(GameStateEnum.Home);
        UIManager.GetInstance().uiDialogChallengeInfo.ShowSelf();
    }
}
