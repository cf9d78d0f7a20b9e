/*
 * Runs the match loop and the end-of-match score screen from one Update. While a match runs it
 * counts survival time, checks for death, raises spawn limits over time, counts down boon timers
 * and scales the fire and particle objects from the life value in m_GameStatus.m_Life.range. Once
 * m_GameFinished is set, a ranked match changes the MMR by +25 or +50 on a win or -15 on a loss,
 * animates the shown number toward it and saves it to PlayerPrefs, while a friendly match only
 * shows the result. Other scripts reach this shared state through the static m_Instance that Awake
 * sets.
 */
using UnityEngine;
using TMPro;

//Handling in Game Tidbits
public class Game_Manager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; Object_Movement, Obstacle_Manager and the ad scripts read and write game
    /// state through it.
    /// </summary>
    public static Game_Manager m_Instance;

    public s_GameStatus m_GameStatus;
    public s_GameUI m_GameUI;
    /// <summary>
    /// Indexed by position: 0 speeds objects up, 1 slows them, 2 is set by Detonate, 3 doubles and
    /// 4 halves the spawn limit, and 5 also shows the blinder, so the array needs at least six
    /// entries.
    /// </summary>
    public s_GameBoons[] m_GameBoons;

    /// <summary>
    /// Latch flags that stop f_LevelCurving from raising a limit again on every frame of the same
    /// whole second.
    /// </summary>
    private bool m_UpgradeWind;
    private bool m_UpgradePowerup;
    private int m_PreviousSecond;
    private int m_PreviousPowerupSecond;
    private Vector3 m_FireSize;
    /// <summary>
    /// m_CurrentMMR is the value shown while animating, and m_TargetMMR is the value it moves
    /// toward.
    /// </summary>
    private float m_CurrentMMR;
    private float m_TargetMMR;
    /// <summary>
    /// m_Calculate is set once the shown MMR reaches its target; m_Recalculate stays set while the
    /// protection recount is running.
    /// </summary>
    private bool m_Calculate;
    private bool m_Recalculate;

    [System.Serializable]
    public struct s_GameBoons
    {
        public string m_BoonsName;
        public float m_MaxDurations;
        public float m_BoonValue;
        public bool m_IsBoonsActive;
        public float m_CurrentDuration;
        public Sprite m_Vignette;
    }
    [System.Serializable]
    public struct s_GameStatus
    {
        /// <summary>
        /// The light's range doubles as the life count, from 0 to 10, and also drives the fire
        /// scale.
        /// </summary>
        public Light m_Life;
        public float m_SurvivingSeconds;
        public int m_MaxObjects;
        public int m_MaxPowerup;

        //When start Game
        public bool m_GameStarting;
        public int m_MMR;

        //When end Game
        public bool m_GameFinished;
        public bool m_IsWin;
        /// <summary>
        /// 0 after Awake, 1 once Ads_Interstitial has loaded an ad, and 2 after a failed load or a
        /// closed ad; f_Retry shows the ad only on 1.
        /// </summary>
        public int m_IsAdLoaded;
        public bool m_DoubleMMR;
        public bool m_MMRProtection;
    }
    [System.Serializable]
    public struct s_GameUI
    {
        public GameObject m_BlinderGameObject;
        public GameObject m_FinishingCanvas;
        public TextMeshProUGUI m_WinLoseText;
        public TextMeshProUGUI m_MMRFormulaText;
        public TextMeshProUGUI m_MainMenuSlit;

        //Sound On/Off
        public TextMeshProUGUI m_SoundIcon;
        /// <summary>
        /// Index 2 plays on life loss and index 3 on boon pickup, so at least four sources are
        /// needed.
        /// </summary>
        public AudioSource[] m_AudioSources;

        public GameObject m_Fire;
        public GameObject m_Particles;
        public GameObject m_PlayerLife;

        //Protection
        public GameObject m_MMRProtection;

        //Explosion
        public GameObject m_ExplodeAnimation;

        //Vignette
        public UnityEngine.UI.Image m_Vignette;
        public Sprite m_UIMask;

        public Animator m_MMRAnimation;
    }

    private void Awake()
    {
        m_Instance = this;

        // A first run has no saved key and starts at 100 MMR.
        if(!PlayerPrefs.HasKey("PlayerMMR"))
        {
            //Just for the first time
            m_GameStatus.m_MMR = 100;            
        }
        else
        {            
            m_GameStatus.m_MMR = PlayerPrefs.GetInt("PlayerMMR");
        }

        // Both start cleared for each match, whatever the inspector holds.
        m_GameStatus.m_IsAdLoaded = 0;
        m_GameStatus.m_DoubleMMR = false;
    }

    private void Start()
    {        
        // Pushes the loaded MMR to the leaderboard when the match opens; f_Retry pushes it again
        // afterwards.
        Playfab_MainLogin.m_Instance.f_SetLeaderboard(m_GameStatus.m_MMR);
    }

    void Update()
    {
        // Refreshed every frame, so MMR changes from the finish screen show at once.
        m_GameUI.m_MainMenuSlit.text = "S-Lit : " + m_GameStatus.m_MMR;

        //When Game Still Not Finished
        if (!m_GameStatus.m_GameFinished)
        {
            //When the Game is Start
            if(m_GameStatus.m_GameStarting)
            {
                // Time is counted only while the match has started and is not finished.
                m_GameStatus.m_SurvivingSeconds += Time.deltaTime;

                f_SurvivingCounter();
                f_LevelCurving();

                //Every Boon
                for (int i = 0; i < m_GameBoons.Length; i++)
                {
                    //All the Method that Dealing with the Power Ups
                    f_BoonDurations(i);
                }

                // Example: range 4 gives a fire scale of 12 and a particle scale of 0.4 on all
                // three axes.
                m_FireSize.x = m_GameStatus.m_Life.range;
                m_FireSize.y = m_GameStatus.m_Life.range;
                m_FireSize.z = m_GameStatus.m_Life.range;

                m_GameUI.m_Fire.transform.localScale = m_FireSize * 3f;
                m_GameUI.m_Particles.transform.localScale = m_FireSize / 10f;
            }
        }
        //When Game Already Finished
        else
        {
            // Friendly matches skip all MMR changes.
            if(!Photon_GameManager.m_Instance.m_PhotonData.m_FriendlyMatch)
            {
                //Show the Finish UI
                if (!m_GameUI.m_FinishingCanvas.activeInHierarchy)
                {
                    // An inactive canvas marks the first finished frame, so the new MMR is
                    // computed and stored once; activating the canvas stops any repeat.
                    m_CurrentMMR = m_GameStatus.m_MMR;

                    //Calculate if Win or Lose
                    if (m_GameStatus.m_IsWin)
                    {
                        // Example: 100 becomes 125 on a win, 150 with double MMR, and 85 on a
                        // loss.
                        m_TargetMMR = m_CurrentMMR + ((m_GameStatus.m_DoubleMMR) ? 50 : 25);
                    }
                    else if (!m_GameStatus.m_IsWin)
                    {
                        m_TargetMMR = m_CurrentMMR - 15;
                    }

                    // m_MMR takes the final value at once; only m_CurrentMMR animates.
                    m_GameStatus.m_MMR = (int)m_TargetMMR;

                    m_GameUI.m_FinishingCanvas.SetActive(true);
                }

                //When the Player MMR is not yet Count
                if (!m_Calculate)
                {
                    //Showing the Finish UI when Win
                    if (m_GameStatus.m_IsWin)
                    {
                        if(!m_GameStatus.m_DoubleMMR)
                        {
                            // The animation is started again each frame until m_Calculate is set.
                            m_GameUI.m_MMRAnimation.Play("Lit Up");
                        }
                        else if (m_GameStatus.m_DoubleMMR)
                        {
                            m_GameUI.m_MMRAnimation.Play("Double Lit Up");
                        }

                        m_GameUI.m_MMRProtection.SetActive(false);
                    }
                    //Showing the Finish UI when Lose
                    else if (!m_GameStatus.m_IsWin)
                    {
                        //Activate/Deactivate the Protection
                        m_GameUI.m_MMRAnimation.Play("Lit Down");
                        // The protection button appears only when m_SLitLosing is above zero and a
                        // rewarded video is loaded.
                        if(Playfab_MainLogin.m_Instance.m_PlayfabData.m_SLitLosing > 0 && Ads_RewardedVideo.m_Instance.m_VideoAvailable)
                        {
                            m_GameUI.m_MMRProtection.SetActive(true);
                        }
                        else
                        {
                            m_GameUI.m_MMRProtection.SetActive(false);
                        }
                    }
                    // Moves the shown value 5% of the remaining gap each frame, so it gets close
                    // to the target; the checks below finish once the shown (rounded) value reaches it.
                    m_CurrentMMR = Mathf.Lerp(m_CurrentMMR, m_TargetMMR, 0.05f);
                }

                //MMR Formula
                if (m_GameStatus.m_IsWin)
                {
                    m_GameUI.m_WinLoseText.text = "You Win !";
                    m_GameUI.m_MMRFormulaText.text = "S-Lit : " + m_CurrentMMR.ToString("00");

                    //MMR Calculation is Complete
                    if (!m_Calculate && Mathf.Round(m_CurrentMMR) >= m_TargetMMR)
                    {
                        m_CurrentMMR = m_TargetMMR;
                        m_Calculate = true;
                    }
                }
                else if(!m_GameStatus.m_IsWin)
                {
                    m_GameUI.m_WinLoseText.text = "You Lose !";
                    m_GameUI.m_MMRFormulaText.text = "S-Lit : " + m_CurrentMMR.ToString("00");

                    //MMR Calculation is Complete
                    if (!m_Calculate && Mathf.Round(m_CurrentMMR) <= m_TargetMMR)
                    {
                        //If Game is Lost, We will use Protection or Not
                        m_CurrentMMR = m_TargetMMR;
                        // After a loss the target is raised back by the 15 taken, as the goal for
                        // the protection recount; nothing moves toward it until f_RecalculateMMR
                        // runs.
                        m_TargetMMR = m_CurrentMMR + 15;
                        m_Calculate = true;
                    }
                }
                if(m_Calculate && m_Recalculate)
                {
                    // Trace with protection after 100 to 85: the first f_RecalculateMMR call shows
                    // 85.75 and stores 100. On the next frame 85.75 differs from 100, so it is
                    // called again, starting from the stored 100 and landing on it. On the frame
                    // after that, the equal values reach the else branch, which ends the recount
                    // and saves.
                    if (m_Calculate && m_Recalculate && m_CurrentMMR != m_TargetMMR)
                    {
                        //For Recalculating MMR if Using Protection
                        f_RecalculateMMR();
                    }
                    else if (m_Calculate && m_Recalculate && m_CurrentMMR <= m_TargetMMR)
                    {
                        m_CurrentMMR = m_TargetMMR;
                        m_Recalculate = false;
                        PlayerPrefs.SetInt("PlayerMMR", m_GameStatus.m_MMR);
                    }
                }               
                
                // Saved on every finished ranked frame, so a protection result is stored as soon
                // as f_RecalculateMMR sets m_MMR.
                PlayerPrefs.SetInt("PlayerMMR", m_GameStatus.m_MMR);
            }
            else
            {
                // Friendly matches rewrite this result screen each frame, with no formula text and
                // no protection button.
                m_GameUI.m_FinishingCanvas.SetActive(true);
                m_GameUI.m_MMRProtection.SetActive(false);
                m_GameUI.m_MMRFormulaText.text = "";

                if(m_GameStatus.m_IsWin)
                {                    
                    m_GameUI.m_WinLoseText.text = "You Win !";
                }
                else if(!m_GameStatus.m_IsWin)
                {                    
                    m_GameUI.m_WinLoseText.text = "You Lose !";
                }
            }            
        }
    }

    //Sound On/Off
    public void f_AudioListen()
    {
        // Each source flips separately, so sources already out of step stay out of step, and the
        // icon text ends up matching the last source in the array.
        for (int i = 0; i < m_GameUI.m_AudioSources.Length; i++)
        {
            if (!m_GameUI.m_AudioSources[i].mute)
            {
                m_GameUI.m_AudioSources[i].mute = true;
                m_GameUI.m_SoundIcon.text = "XD";
            }
            else if (m_GameUI.m_AudioSources[i].mute)
            {
                m_GameUI.m_AudioSources[i].mute = false;
                m_GameUI.m_SoundIcon.text = "IIID";
            }
        }
    }

    //To Place Explode Animation
    public void f_EnableExplosion()
    {
        m_GameUI.m_ExplodeAnimation.SetActive(true);
    }

    //For Recalculating MMR if Players Using Protection
    public void f_RecalculateMMR()
    {
        // Keeps Update calling this method until the shown value equals m_TargetMMR.
        m_Recalculate = true;

        m_GameUI.m_MMRProtection.SetActive(false);

        // Starts from the stored MMR, which is the lost value on the first call and the restored
        // value on later calls.
        m_CurrentMMR = m_GameStatus.m_MMR;

        //Play the Protection Animation
        m_GameUI.m_MMRAnimation.Play("Protection Lit");
        m_GameStatus.m_MMR = (int)m_TargetMMR;
        m_CurrentMMR = Mathf.Lerp(m_CurrentMMR, m_TargetMMR, 0.05f);

        m_GameUI.m_MMRFormulaText.text = "S-Lit : " + m_CurrentMMR.ToString("00");
    }

    public void f_SurvivingCounter()
    {
        //Checking If Player Still Alive
        if (m_GameStatus.m_Life.range <= 0)
        {
            //And Then, Ending the Game
            Photon_GameManager.m_Instance.f_GameFinished();
            // Clamped so that life never shows below zero after the finish call.
            m_GameStatus.m_Life.range = 0;
        }
    }

    //To Play SFX
    public void f_LifeGone()
    {
        m_GameUI.m_AudioSources[2].Play();
    }

    //To Play SFX 2
    public void f_PowerUpGone()
    {
        m_GameUI.m_AudioSources[3].Play();
    }

    //Making game Level Progressively
    public void f_LevelCurving()
    {
        //Can Not Also be at 0
        if ((int)m_GameStatus.m_SurvivingSeconds % 10 == 0 && !m_UpgradeWind && m_GameStatus.m_SurvivingSeconds > 1)
        {
            // The first frame of whole seconds 10, 20, 30 and so on raises the object limit by
            // one, and the > 1 test skips second 0. m_UpgradeWind then blocks further raises until
            // the next whole second; for example it is set at 10.02 and cleared when time reaches
            // 11.
            m_PreviousSecond = (int)m_GameStatus.m_SurvivingSeconds;
            m_GameStatus.m_MaxObjects++;

            m_UpgradeWind = true;
        }
        else
        {
            if (m_UpgradeWind && m_GameStatus.m_SurvivingSeconds != 0)
            {
                if ((int)m_GameStatus.m_SurvivingSeconds == m_PreviousSecond + 1)
                {
                    m_UpgradeWind = false;
                }
            }
        }

        //Can Not Also be at 0
        if ((int)m_GameStatus.m_SurvivingSeconds % 20 == 0 && !m_UpgradePowerup && m_GameStatus.m_SurvivingSeconds > 1)
        {
            // Same latch every 20 seconds for the power-up limit, which stops growing at 5.
            m_PreviousPowerupSecond = (int)m_GameStatus.m_SurvivingSeconds;

            if (m_GameStatus.m_MaxPowerup < 5)
            {
                m_GameStatus.m_MaxPowerup++;               
            }

            m_UpgradePowerup = true;
        }
        else
        {
            // The latch clears one whole second later, checked only while m_MaxPowerup is not
            // zero.
            if (m_UpgradePowerup && m_GameStatus.m_MaxPowerup != 0)
            {
                if ((int)m_GameStatus.m_SurvivingSeconds == m_PreviousPowerupSecond + 1)
                {
                    m_UpgradePowerup = false;
                }
            }
        }
    }
    //Duration Boons & Using Vignette When Getting Power Up
    public void f_BoonDurations(int p_DurationIndex)
    {
        // Called for every boon each frame; a positive remaining duration counts down by frame
        // time and marks the boon active.
        if(m_GameBoons[p_DurationIndex].m_CurrentDuration > 0)
        {            
            m_GameBoons[p_DurationIndex].m_CurrentDuration -= Time.deltaTime;
            m_GameBoons[p_DurationIndex].m_IsBoonsActive = true;

            //To set the Blinder either Active/InActive
            if(p_DurationIndex == 5)
            {
                m_GameUI.m_BlinderGameObject.SetActive(true);
            }

            // With several boons active, the highest index sets the sprite last for the frame.
            m_GameUI.m_Vignette.sprite = m_GameBoons[p_DurationIndex].m_Vignette;
        }
        else if(m_GameBoons[p_DurationIndex].m_CurrentDuration <= 0)
        {
            // Clamps an overshoot below zero from the last subtraction.
            m_GameBoons[p_DurationIndex].m_CurrentDuration = 0; //For Any Error

            //Setting Vignette Back to default
            if(m_GameBoons[p_DurationIndex].m_IsBoonsActive)
            {
                // The vignette returns to the mask only on the first frame after a boon ends,
                // because the flag is cleared here.
                m_GameUI.m_Vignette.sprite = m_GameUI.m_UIMask;
                m_GameBoons[p_DurationIndex].m_IsBoonsActive = false;
            }

            //To set the Blinder either Active/InActive
            if (p_DurationIndex == 5)
            {
                // The blinder is hidden on every frame that boon 5 has no time left.
                m_GameUI.m_BlinderGameObject.SetActive(false);
            }
        }
    }

    //Whenever Player Take Power Up. It Will Activate The Method
    public void f_ActivatingBoons(int p_DurationIndex)
    {
        //For the Max Duration
        m_GameBoons[p_DurationIndex].m_CurrentDuration = m_GameBoons[p_DurationIndex].m_MaxDurations;

        // The boon's timer has just been restarted at m_MaxDurations, not extended, so a second
        // pickup refreshes the boon; the pickup sound from source 3 then plays.
        f_PowerUpGone();
    }

    public void f_Retry()
    {       
        //Setting PlayFab Leaderboard
        Playfab_MainLogin.m_Instance.f_SetLeaderboard(m_GameStatus.m_MMR);

        // When an interstitial is loaded it is shown, and closing it makes Ads_Interstitial load
        // scene 0; otherwise scene 0 is loaded here.
        if (m_GameStatus.m_IsAdLoaded == 1)
        {
            //Calling the Interstitial Method
            Ads_Interstitial.m_Instance.f_LoadInterstitial();
        }
        else
        {
            //No Interstitial to show, so going back to scene 0 at once
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }
    }

    public void f_URL(string p_Address)
    {
        Application.OpenURL(p_Address);
    }

    public void f_CloseGameObject(GameObject p_GameObject)
    {
        p_GameObject.SetActive(false);
    }

    public void f_CalculateLife()
    {
        // Assumes m_PlayerLife has at least ten children, one per life; for example, range 3 keeps
        // children 0 to 2 active and hides 3 to 9.
        for (int i = 0; i < 10; i++)
        {
            if (i < m_GameStatus.m_Life.range)
            {
                m_GameUI.m_PlayerLife.transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                m_GameUI.m_PlayerLife.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
