/*
 * Shows the end-of-level result dialog and sends the player on to the next screen. Start wires the
 * buttons and starts Init, which waits two end-of-frame steps. Init then fills the title, stars,
 * score, coins and task rows from LevelModel and PlayerModel, sends statistics through AppModel,
 * and adjusts the layout by task count. ShowIE slides the dialog into view and, outside tablet
 * mode, the friends list too. Continue and the close button both end in CloseMe, which opens a
 * friend-passed panel, the promo or the map, checked in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Result : MonoBehaviour {

    /// <summary>
    /// Holds the PopUpsControllerGame component that Start caches in _pop_ups_controller; InviteAll
    /// and CloseMe route every screen change through it.
    /// </summary>
    public GameObject pop_ups_controller_go;

    public UILabel label_go;
    public GameObject close_btn;
    public GameObject play_btn;
    public GameObject invite_all_btn;

    public UILabel failure_reason;
    public UILabel failure_help;
    public UILabel success_title;
    public UILabel success_coins;
    public UILabel success_score;

    public UIPanel successPanel;
    public UIPanel failPanel;

    public UILabel score_value;
    public UILabel coins_value;

    public GameObject star_1_go;
    public GameObject star_2_go;
    public GameObject star_3_go;

    public UISprite photo;
    public GameObject resultsBlock;
    public GameObject tasksBlock;

    public UISprite  characterBase;
    public UISprite  characterTop;

    /// <summary>
    /// When true, task descriptions get a fixed line width, task rows skip the extra 1.3 vertical
    /// stretch, and ShowIE leaves the friends list alone.
    /// </summary>
    public bool tablet_mode = false;
    public GameObject friends_list_go;

    /// <summary>
    /// Set by CloseMe to the friend whose max level the player has just passed, right before the
    /// friend-passed panel is shown.
    /// </summary>
    [HideInInspector] public UserVO passedFriend;


    PopUpsControllerGame _pop_ups_controller;

    /// <summary>
    /// Star scale captured in Init before the stars are hidden; both star tween steps scale
    /// relative to it.
    /// </summary>
    Vector3 _star_scale;

    /// <summary>
    /// Rows are filled by index from the level's task list, so this needs at least as many entries
    /// as the level has tasks; surplus rows are hidden in Init.
    /// </summary>
    public TaskResult[] tasks;


    /// <summary>
    /// Only caches components and registers click handlers; all result content is filled later by
    /// the Init coroutine.
    /// </summary>
    void Start () {
        _pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();

        UILabel label = label_go.GetComponent<UILabel>();
        label.text = TextUtil.Instance.GetText("text_level") + " " + LevelModel.Instance.current_level;

        ClickSender cs = close_btn.GetComponent<ClickSender>();
        cs.MouseClick += CloseMe;

        ClickSender cs_play = play_btn.GetComponent<ClickSender>();

        // This label is only a starting value: Init overwrites it with share, continue or finish,
        // depending on the outcome and the user type.
        cs_play.SetLabel( TextUtil.Instance.GetText("btn_continue") );
        cs_play.MouseClick += Continue;

        // The invite-all button is optional in the scene, so it is wired only when assigned.
        if(invite_all_btn != null)
        {
            ClickSender cs_invite = invite_all_btn.GetComponent<ClickSender>();
            cs_invite.SetLabel( TextUtil.Instance.GetText("btn_inviteAll") );
            cs_invite.MouseClick += InviteAll;
        }
        

        StartCoroutine(Init());
    }


    IEnumerator Init () {

        // Everything below runs after two end-of-frame waits, so _star_scale and the row positions
        // are read after that point rather than during Start.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        _star_scale = star_1_go.transform.localScale;
        NGUITools.SetActive(star_1_go, false);
        NGUITools.SetActive(star_2_go, false);
        NGUITools.SetActive(star_3_go, false);

        // Stars are stored under the level number minus one. If no entry exists, no star is shown
        // and statsStars stays empty, and the empty value is still passed to
        // SendStats_post_bubble_delta below.
        int stars = 0;
        string statsStars = "";
        if(PlayerModel.Instance.player.stars.ContainsKey(LevelModel.Instance.level.number - 1))
        {
            stars = PlayerModel.Instance.player.stars[LevelModel.Instance.level.number - 1];

            int  statsLevel = LevelModel.Instance.level.number;
            // Any recorded count other than 2 or 3, including 0, is reported as "one_star".
            statsStars = "one_star";
            if (stars == 2)
            {
                statsStars = "two_stars";
            }
            if (stars == 3)
            {
                statsStars = "three_stars";
            }

            //send stars number + level
            AppModel.Instance.SendStats_post_stars_num(statsStars, statsLevel);


            // Each further star starts 0.4 s after the previous one, so three stars begin growing
            // at 0, 0.4 and 0.8 s.
            if(stars > 0)
            {
                NGUITools.SetActive(star_1_go, true);
                AnimateStar(star_1_go, 0);
            }
            if(stars > 1)
            {
                NGUITools.SetActive(star_2_go, true);
                AnimateStar(star_2_go, 0.4f);
            }
            if(stars > 2)
            {
                NGUITools.SetActive(star_3_go, true);
                AnimateStar(star_3_go, 0.8f);
            }
        }
        
        if(LevelModel.Instance.won)
        {
            // The buyer flag is sent as 1 or 0 in the statistics call.
            int  buyer = 0;
            if(LevelModel.Instance.isBuyer)
                buyer = 1;

            //send leftCards + buyer+Level+stars
            AppModel.Instance.SendStats_post_bubble_delta(LevelModel.Instance.cardsLeftInDeck, buyer, LevelModel.Instance.current_level, statsStars);


            if (photo != null)
            {
                photo.spriteName = "tablet_prelevel_photo";
                photo.enabled = true;
            }

            // Inserts a single comma before the last three digits: score 12345 has length 5,
            // end_index is 2, and the result is "12,345".
            string temp_string = LevelModel.Instance.score.ToString();
            if(temp_string.Length > 3)
            {
                int end_index = temp_string.Length - 3;
                temp_string = temp_string.Substring(0, end_index) + "," + temp_string.Substring(end_index);
            }

            score_value.text = temp_string;

            coins_value.text = LevelModel.Instance.gold_won.ToString();

            ClickSender cs_buy = play_btn.GetComponent<ClickSender>();
            // Facebook users get a share label here; Continue then makes the Facebook
            // level-complete call for them.
            if(AppModel.Instance.user_type == "fb") {
                cs_buy.SetLabel( TextUtil.Instance.GetText("btn_share") );
            } else {
                cs_buy.SetLabel( TextUtil.Instance.GetText("btn_continue") );   
            }
            
            AppModel.Instance.GetLevelBackgroundIfNeeded(LevelModel.Instance.level.number);
        
        }
        else
        {
            AppModel.Instance.SendStats_post_cages_fail(LevelModel.Instance.active_goal_cards, LevelModel.Instance.current_level);


            if (photo != null)
            {
                photo.spriteName = "tablet_prelevel_photo_fail";
                photo.enabled = true;
            }

            if( characterBase != null && characterTop != null)
            {
                characterTop.enabled = false;
                characterBase.spriteName = "character_result_fail";
                characterBase.MakePixelPerfect();
            }
            

            // On a loss the coins field always shows 0, whatever gold_won holds.
            coins_value.text = "0";

            string temp_string = LevelModel.Instance.score.ToString();
            if(temp_string.Length > 3)
            {
                int end_index = temp_string.Length - 3;
                temp_string = temp_string.Substring(0, end_index) + "," + temp_string.Substring(end_index);
            }

            score_value.text = temp_string;

            ClickSender cs_buy = play_btn.GetComponent<ClickSender>();
            cs_buy.SetLabel( TextUtil.Instance.GetText("btn_finish") );
        }
        

        // The task id of the first failed task indexes this array to name the loss reason sent in
        // statistics, so the entry order matters and reported task ids must fall in 0 to 8.
        string[] lost_reasons = {
            "no_goal", "no_card_deck", "no_time", "no_card_left", "no_streak", "no_joker", "no_points", "no_card_table", "no_star"
        };
        

        // Ensures only the first failed task produces a level-fail statistic, however many tasks
        // failed.
        bool failTaskSent = false;

        if(LevelModel.Instance.level != null && LevelModel.Instance.level.tasks != null) {
            for(int i = 0; i < LevelModel.Instance.level.tasks.Count; i++) {
                // A task with no matching entry in tasks_values is reported as an error and
                // skipped, which leaves its row unfilled and unpositioned.
                if(LevelModel.Instance.level.tasks_values == null || LevelModel.Instance.level.tasks_values.Count <= i)
                {
                    AppModel.Instance.SendStats_error("game","LevelModel.Instance.level.tasks_values less than " + i);
                    continue;
                }
                string[] label_params = new string[1] { LevelModel.Instance.level.tasks_values[i].ToString() };

                if (tablet_mode)
                {
                    tasks[i].description.lineWidth = Mathf.RoundToInt(260 * AppConfig.Instance.dialogsMulty);
                    tasks[i].description.MakePixelPerfect();
                }

                
                if(LevelModel.Instance.tasks_results.ContainsKey(LevelModel.Instance.level.tasks[i]))
                {

                }
                else
                {
                    Debug.LogWarning("not exists");
                }
                // A task counts as completed only if it is present in tasks_results and its value
                // is true; a missing task falls through to Fail.
                if( LevelModel.Instance.tasks_results.ContainsKey(LevelModel.Instance.level.tasks[i])  && LevelModel.Instance.tasks_results[LevelModel.Instance.level.tasks[i]]) {
                    tasks[i].Success( TextUtil.Instance.GetText( "task_" + LevelModel.Instance.level.tasks[i], label_params ));
                } else {
                    tasks[i].Fail( TextUtil.Instance.GetText( "task_" + LevelModel.Instance.level.tasks[i], label_params ));
                    if(!failTaskSent)
                    {
                        failTaskSent = true;
                        //if task failed and it has not been sent before
                        AppModel.Instance.SendStats_post_level_fail(lost_reasons[LevelModel.Instance.level.tasks[i]], LevelModel.Instance.current_level);
                    }
                }

                Vector3 pos = tasks[i].transform.localPosition;
                // Rows are spaced 40 apart around the task count: with 3 tasks, i = 0, 1, 2 give
                // 40, 0 and -40, before scaling by dialogsMulty and, outside tablet mode, by 1.3.
                pos.y = -20 - 40 * i + 20 * LevelModel.Instance.level.tasks.Count;

                pos.y *= AppConfig.Instance.dialogsMulty;

                if(!tablet_mode)
                     pos.y *= 1.3f;
                
                tasks[i].transform.localPosition = pos;
            }
        }

        if(LevelModel.Instance.level != null && LevelModel.Instance.level.mode == "blitz")
        {
            int t = 0; //0 because if blitz then other task needs to be hidden

                // The blitz row shows the score and the time left rounded to whole units, and it
                // is always shown as a success.
                string[] label_params = new string[2] { LevelModel.Instance.score.ToString(), Mathf.RoundToInt(LevelModel.Instance.totalLevelTimeLeft).ToString() };

                if (tablet_mode)
                {
                    tasks[t].description.lineWidth = Mathf.RoundToInt(260 * AppConfig.Instance.dialogsMulty);
                    tasks[t].description.MakePixelPerfect();
                }
                
                tasks[t].Success( TextUtil.Instance.GetText( "task_blitz", label_params ));
                
                Vector3 pos = tasks[t].transform.localPosition;
                // The vertical position still uses the level's task count, so the single blitz row
                // sits where row 0 of the normal layout would.
                pos.y = -20 - 40 * t + 20 * LevelModel.Instance.level.tasks.Count;

                pos.y *= AppConfig.Instance.dialogsMulty;

                if(!tablet_mode)
                    pos.y *= 1.3f;
                
                tasks[t].transform.localPosition = pos;

                for(int i = t + 1; i < tasks.Length; i++) {
                    NGUITools.SetActive(tasks[i].gameObject, false);
                }

        } else {
            // Rows beyond the level's task count are hidden.
            for(int i = LevelModel.Instance.level.tasks.Count; i < tasks.Length; i++) {
                NGUITools.SetActive(tasks[i].gameObject, false);
            }
        }

        // Shrinks the character for longer task lists: 3 tasks give 0.9, and 4 or more give 0.75
        // because the second check overrides the first.
        float multy = 1.0f;
        if(LevelModel.Instance.level.tasks.Count > 2 ){
            multy = 0.9f;
        } 
        if(LevelModel.Instance.level.tasks.Count > 3 ){
            multy = 0.75f;
        }

        
        if( multy < 1.0f && characterBase != null && characterTop != null)
        {
            characterTop.transform.localScale *= multy;
            characterBase.transform.localScale *= multy;
        }

        // With more than three tasks, the results block moves down by 17 and the play button's
        // collider sprite is shortened by 20; with fewer than three, the results, play button and
        // tasks blocks move up. Exactly three tasks keeps the scene layout.
        if(LevelModel.Instance.level.tasks.Count > 3 && resultsBlock != null)
        {
            

            resultsBlock.transform.localPosition -= new Vector3(0, 17, 0) * AppConfig.Instance.dialogsMulty;


            ClickSender cs_play = play_btn.GetComponent<ClickSender>();
            cs_play.colliding_sprite.transform.localScale -= new Vector3(0, 20, 0) * AppConfig.Instance.dialogsMulty;
        }
        if(LevelModel.Instance.level.tasks.Count < 3 && resultsBlock != null)
        {
            resultsBlock.transform.localPosition += new Vector3(0, 50, 0) * AppConfig.Instance.dialogsMulty;
            play_btn.transform.localPosition     += new Vector3(0, 50, 0) * AppConfig.Instance.dialogsMulty;
            tasksBlock.transform.localPosition   += new Vector3(0, 35, 0) * AppConfig.Instance.dialogsMulty;
        }
    }

    void Show(){
        StartCoroutine(ShowIE());
    }
    /// <summary>
    /// Starts the dialog half a screen to the right, in pixelSize units, and parks the friends list
    /// below the screen. The list is then pushed to 1.1 screen heights down after one frame, and
    /// both tweens begin only after two more frames.
    /// </summary>
    IEnumerator ShowIE(){
        transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -10);
        Vector3 fr_pos = Vector3.one;
        if(!tablet_mode)
        {
            fr_pos = friends_list_go.transform.localPosition;
            fr_pos.y = -Screen.height * AppConfig.Instance.pixelSize;
            friends_list_go.transform.localPosition = fr_pos;
        }


        yield return new WaitForEndOfFrame();

        if(!tablet_mode)
        {
            fr_pos.y = -Screen.height * 1.1f * AppConfig.Instance.pixelSize;
            friends_list_go.transform.localPosition = fr_pos;
        }
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        
        // Slides the dialog linearly to the local origin over 0.3 s.
        Hashtable settings = new Hashtable();
        settings.Add("position", new Vector3(0, 0, -10));
        settings.Add("islocal", true);
        settings.Add("time", 0.3f);
        settings.Add("easetype", iTween.EaseType.linear);
        
        iTween.MoveTo(gameObject, settings);

        if(!tablet_mode)
        {
            // The friends list comes up to half a screen below centre, less 12 scaled units,
            // starting 0.5 s after the dialog tween.
            fr_pos.y = -Screen.height * 0.5f * AppConfig.Instance.pixelSize - 12 * AppConfig.Instance.dialogsMulty;
            settings = new Hashtable();
            settings.Add("position", fr_pos);
            settings.Add("islocal", true);
            settings.Add("time", 0.3f);
            settings.Add("easetype", iTween.EaseType.linear);
            settings.Add("delay", 0.5f);
            
            iTween.MoveTo(friends_list_go, settings);
        }
    }

    /// <summary>
    /// First step of the star pop: the star is shrunk to 1% of its size, then grows to 1.4 times
    /// over 0.4 s after the given delay, and AnimateStarStep2 runs when it finishes.
    /// </summary>
    void AnimateStar(GameObject star_go, float delay) {
        star_go.transform.localScale = _star_scale * 0.01f;

        TweenScale tw_scale = TweenScale.Begin(star_go, 0.4f, _star_scale * 1.4f);
        tw_scale.onFinished += AnimateStarStep2;
        tw_scale.delay = delay;
    }

    /// <summary>
    /// Unsubscribes itself so the handler does not fire again for this tweener, then eases the star
    /// back to its original scale over 0.2 s with no delay.
    /// </summary>
    void AnimateStarStep2(UITweener ui_tween) {
        if(ui_tween != null) {
            ui_tween.onFinished -= AnimateStarStep2;
            TweenScale tw_scale = TweenScale.Begin(ui_tween.gameObject, 0.2f, _star_scale);
            tw_scale.delay = 0f;
        }
    }

    /// <summary>
    /// On a win, Facebook users send the level, score and recorded stars (0 if none), while other
    /// users get show_fb_login set. On a loss, try_again is set instead.
    /// </summary>
    void Continue(ClickSenderEvent cse)
    {
        if(LevelModel.Instance.won)
        {
            AppModel.Instance.try_again = false;
            if(AppModel.Instance.user_type == "fb")
            {
                int stars_won = 0;
                if(PlayerModel.Instance.player.stars.ContainsKey(LevelModel.Instance.level.number - 1)) {
                    stars_won = PlayerModel.Instance.player.stars[LevelModel.Instance.level.number - 1];
                }
                FacebookController.Instance.DoCompleteLevelCall(LevelModel.Instance.level.number, LevelModel.Instance.score, stars_won);
            }
            else 
            {
                AppModel.Instance.show_fb_login = true;
            }
        }
        else
        {
            AppModel.Instance.try_again = true;
        }

        // CloseMe never reads its argument, so passing null is accepted.
        CloseMe(null);

    }

    /// <summary>
    /// Rewrites the incoming click event's ids to "invite" and forwards it, so the controller opens
    /// the invite panel.
    /// </summary>
    void InviteAll(ClickSenderEvent cse){
        cse.panel_id = "invite";
        cse.id = "invite";
        _pop_ups_controller.ShowPanel(cse);
    }

    /// <summary>
    /// Plays the click sound when an audio source exists, then chooses the next screen. The
    /// friend-passed panel comes first, then the promo, then the map, and each path hides this
    /// dialog.
    /// </summary>
    void CloseMe(ClickSenderEvent cse)
    {
        
        if(_pop_ups_controller.Audio_Source)
            _pop_ups_controller.Audio_Source.PlayOneShot( AppConfig.Instance.GetClipByName("button-click") );


        bool  has_advanced_level = LevelModel.Instance.has_advanced_level;
        int max_level = PlayerModel.Instance.player.max_level;
        // Requires has_advanced_level and a player max_level exactly one above the friend's, e.g.
        // player 12 against friend 11. Only the first matching friend is shown, because the method
        // returns at once.
        if(PlayerModel.Instance.friends != null)
        {
            foreach(KeyValuePair<string, UserVO> pair in PlayerModel.Instance.friends)
            {
                if(has_advanced_level
                    &&  max_level == pair.Value.max_level+1)
                {
                    //opening friendpass panel
                    ClickSenderEvent friend_passed_cse = new ClickSenderEvent();
                    friend_passed_cse.panel_id = "friendpassed";
                    friend_passed_cse.clicked_game_object = gameObject;

                    passedFriend = pair.Value;

                    _pop_ups_controller.ShowPanel(friend_passed_cse);
                    NGUITools.SetActive(gameObject, false);
                    return;                    
                }
            }
        }


        NGUITools.SetActive(gameObject, false);
        //show promo every PROMO_LEVELS_DELTA tries
        int tries = 0;
        // A missing levels_tries key counts as 0, which never triggers the promo.
        if(PlayerPrefs.HasKey("levels_tries"))
            tries = PlayerPrefs.GetInt("levels_tries");

        // The promo opens when the try count is a positive multiple of PROMO_LEVELS_DELTA: with a
        // delta of 5, counts of 5 and 10 open it and 7 does not. The counter is then reset to 0.
        if(tries > 0 && tries % AppConfig.Instance.PROMO_LEVELS_DELTA == 0)
        {
            PlayerPrefs.SetInt("levels_tries", 0);


            _pop_ups_controller.GoToPromo();
            return;
        }

        _pop_ups_controller.GoToMap();

    }
    /// <summary>
    /// A parameterless wrapper that forwards to the controller's GoToMap.
    /// </summary>
    void GoToMap(){
        _pop_ups_controller.GoToMap();
    }

}
