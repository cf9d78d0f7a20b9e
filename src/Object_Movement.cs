/*
 * Moves one pooled wind or power-up object toward its target each frame and settles what happens
 * when its trigger meets another collider. Its speed comes from Obstacle_Manager at spawn and is
 * scaled by boon 0 or boon 1 in Game_Manager. On reaching the centre, f_CentreHit applies its
 * effect by type. On any removal it lowers the matching Obstacle_Manager counter and deactivates
 * itself so the pool can reuse it.
 */
using UnityEngine;

public class Object_Movement : MonoBehaviour
{
    /// <summary>
    /// Only Wind costs a life; each other value triggers a boon or the life gain in f_CentreHit.
    /// </summary>
    public enum e_Type {Wind, SpeedUp, MoreWind, Blinds, LifeExtender, SpeedDown, LessWind, Detonate }

    /// <summary>
    /// Distance moved per frame, not per second, because MoveTowards gets it without
    /// Time.deltaTime; Obstacle_Manager sets it between 0.01 and 0.05.
    /// </summary>
    public float m_Speed;
    public GameObject m_Target;
    public e_Type m_ThisType;

    public TrailRenderer m_Particle;
    void Update()
    {
        if(!Game_Manager.m_Instance.m_GameStatus.m_GameFinished)
        {
            f_ObjectMovementFormula();
        }        
    }

    void OnTriggerEnter(Collider p_Collider)
    {
        //If Hit Penghalang (GalaxyGlow)
        if(p_Collider.gameObject.tag == "Penghalang")
        {
            // The NormalWind tag decides which spawn counter is lowered, so prefab tags must match
            // the counter Obstacle_Manager raised.
            if(this.gameObject.tag == "NormalWind")
            {
                Obstacle_Manager.m_Instance.m_CurrentObjects -= 1;
            }
            else
            {
                Obstacle_Manager.m_Instance.m_CurrentPowerups -= 1;
            }
            // Clearing the trail before deactivation keeps a reused object from drawing a streak
            // from its old position.
            m_Particle.Clear();
            this.gameObject.SetActive(false);
        }

        //If Hit Centre (PaperZ)
        else if(p_Collider.gameObject.tag == "Centre")
        {
            f_CentreHit();

            if (this.gameObject.tag == "NormalWind")
            {
                Obstacle_Manager.m_Instance.m_CurrentObjects -= 1;
            }
            else
            {
                Obstacle_Manager.m_Instance.m_CurrentPowerups -= 1;
            }
            m_Particle.Clear();
            this.gameObject.SetActive(false);
        }

        else if(p_Collider.gameObject.tag == "Bomb")
        {
            // A bomb removes only NormalWind objects; power-ups pass through it.
            if (this.gameObject.tag == "NormalWind")
            {
                Obstacle_Manager.m_Instance.m_CurrentObjects--;
                m_Particle.Clear();
                this.gameObject.SetActive(false);
            }
        }
    }

    //Speed Formula
    public void f_ObjectMovementFormula()
    {
        if(Game_Manager.m_Instance.m_GameStatus.m_Life.range > 0)
        {
            // Speed-up takes priority, so with both boons active only boon 0 applies. Example:
            // speed 0.02 with a boon value of 2 gives 0.04 per frame, or 0.01 when slowed.
            if (Game_Manager.m_Instance.m_GameBoons[0].m_IsBoonsActive)
            {
                f_MoveTowards(m_Speed * Game_Manager.m_Instance.m_GameBoons[0].m_BoonValue);
            }
            else if (Game_Manager.m_Instance.m_GameBoons[1].m_IsBoonsActive)
            {
                f_MoveTowards(m_Speed / Game_Manager.m_Instance.m_GameBoons[1].m_BoonValue);
            }
            else
            {
                f_MoveTowards(m_Speed);
            }
        }
    }

    //Movement
    public void f_MoveTowards(float p_Speed)
    {
        transform.position = Vector3.MoveTowards(transform.position, m_Target.transform.position, p_Speed);
    }

    //Mechanics
    public void f_CentreHit()
    {
        //A -1 Damage to Player
        if (m_ThisType == e_Type.Wind)
        {
            Game_Manager.m_Instance.m_GameStatus.m_Life.range -= 1f;

            Game_Manager.m_Instance.f_CalculateLife();

            //Calling Local
            Game_Manager.m_Instance.f_LifeGone();
        }
        //Speed Up Boon
        else if (m_ThisType == e_Type.SpeedUp)
        {
            // These three boons go through Photon_GameManager rather than straight to
            // Game_Manager.f_ActivatingBoons.
            Photon_GameManager.m_Instance.f_BoonsTrigger(0);
        }
        //More Wind Boon
        else if (m_ThisType == e_Type.MoreWind)
        {
            Photon_GameManager.m_Instance.f_BoonsTrigger(3);
        }
        //Blinder Boon
        else if (m_ThisType == e_Type.Blinds)
        {
            Photon_GameManager.m_Instance.f_BoonsTrigger(5);
        }
        //Restores 3 Lives
        else if (m_ThisType == e_Type.LifeExtender)
        {
            f_AddLife(3f);
        }
        //Speed Down Boon
        else if (m_ThisType == e_Type.SpeedDown)
        {
            Game_Manager.m_Instance.f_ActivatingBoons(1);
        }
        //Less Wind Boon
        else if (m_ThisType == e_Type.LessWind)
        {
            Game_Manager.m_Instance.f_ActivatingBoons(4);
        }
        //Detonate
        else if (m_ThisType == e_Type.Detonate)
        {
            Game_Manager.m_Instance.f_ActivatingBoons(2);
            Game_Manager.m_Instance.f_EnableExplosion();
        }
    }

    public void f_AddLife(float p_Add)
    {
        // Life is capped at 10, so 9 plus 3 gives 10.
        Game_Manager.m_Instance.m_GameStatus.m_Life.range += p_Add;

        //Locking Max Life
        if (Game_Manager.m_Instance.m_GameStatus.m_Life.range >= 10)
        {
            Game_Manager.m_Instance.m_GameStatus.m_Life.range = 10;            
        }
    }
}
