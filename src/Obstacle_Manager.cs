using UnityEngine;
using Photon.Pun;

/// <summary>
/// Spawns and pools winds and power-ups under this transform, keeping counts of the live ones.
/// </summary>
public class Obstacle_Manager : MonoBehaviourPunCallbacks
{
    public static Obstacle_Manager m_Instance;

    public s_GameObjects m_GameObjects;
    public s_ObjectsData m_ObjectsData;
    public int m_CurrentObjects;
    public int m_CurrentPowerups;

    /// <summary>
    /// This is the cap for the current frame, set from m_MaxObjects and the more or less wind
    /// boons; for example, a cap of 3 becomes 6 with more wind or 1 with less wind because of
    /// integer division.
    /// </summary>
    private int m_TempMaxObjects; //To initiaze only, Not to Meddle with the Global Max Objects
    private Object_Movement m_TemporaryMovement;
    private GameObject m_TemporaryInstantiate;
    private int m_RandomBoons;
    private Vector3 m_SpawnPosition;
    private bool m_TemporaryFlag;    

    void Start()
    {
        m_Instance = this;
    }

    void Update()
    {
        if (!Game_Manager.m_Instance.m_GameStatus.m_GameFinished)
        {
            if(Game_Manager.m_Instance.m_GameStatus.m_GameStarting)
            {
                //Checking if Its More Wind or Not
                if (Game_Manager.m_Instance.m_GameBoons[3].m_IsBoonsActive == true)
                {
                    f_ObjectsFormula(Game_Manager.m_Instance.m_GameStatus.m_MaxObjects * 2);
                }
                else if (Game_Manager.m_Instance.m_GameBoons[4].m_IsBoonsActive == true)
                {
                    f_ObjectsFormula(Game_Manager.m_Instance.m_GameStatus.m_MaxObjects / 2);
                }
                else
                {
                    f_ObjectsFormula(Game_Manager.m_Instance.m_GameStatus.m_MaxObjects);
                }

                // At most one wind is added each frame until the cap is reached.
                if (m_CurrentObjects < m_TempMaxObjects)
                {
                    //Normal Wind
                    f_ObjectPooling(m_GameObjects.m_Objects[0]);
                    m_CurrentObjects++;
                }

                    
                //Powerup Condition

                if (m_CurrentPowerups < Game_Manager.m_Instance.m_GameStatus.m_MaxPowerup)
                {
                    //5% of getting a Powerup
                    if (Random.Range(0, 100) < 5)
                    {
                        f_ObjectSpawning();
                    }
                }
            }
        }
    }

    public void f_ObjectsFormula(int p_Objects)
    {
        m_TempMaxObjects = p_Objects;
    }

    public void f_ObjectSpawning()
    {
        //Every Gameobject spawned, will check its Tags.

        //1 to 7 is Gameobject Powerup
        m_RandomBoons = Random.Range(1, 8);

        f_ObjectPooling(m_GameObjects.m_Objects[m_RandomBoons]);
        m_CurrentPowerups++;     
    }

    public void f_ObjectPooling(GameObject p_CurrentObject)
    {
        //To Ensure we dont Duplicate the Bug of Pooling
        m_TemporaryFlag = false;

        //Checking if there is an object in the Hierarchy / in the Children list who got the Same Name.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            // Pooled children are matched by name, since clones have "(Clone)" added; the flag
            // makes sure only the first inactive match is reused.
            if (this.transform.GetChild(i).name.Contains(p_CurrentObject.name) && !m_TemporaryFlag && !this.transform.GetChild(i).gameObject.activeInHierarchy)
            {                    
                this.transform.GetChild(i).gameObject.SetActive(true);

                m_TemporaryInstantiate = this.transform.GetChild(i).gameObject;
                m_TemporaryFlag = true;
            }
        }

        //If the Object is not Found, Create New Instance.
        if(!m_TemporaryFlag)
        {
            // A new child is created only when no inactive copy is left, so the pool grows to the
            // largest number alive at once.
            m_TemporaryInstantiate = Instantiate(p_CurrentObject, this.transform);
            m_TemporaryFlag = true;
        }

        //To Determine Where the X and Y will be established to spawn the Gameobject
        if (Random.Range(0, 2) == 0)
        {
            //Left or Right of the Screen
            if (Random.Range(0, 2) == 0)
            {
                //Left Side of the Screen
                m_TemporaryInstantiate.transform.localPosition = f_GettingSpawnPosition(m_ObjectsData.m_MinBound.x, Random.Range(m_ObjectsData.m_MinBound.y, m_ObjectsData.m_MaxBound.y));
            }
            else
            {
                //Right Side of the Screen
                m_TemporaryInstantiate.transform.localPosition = f_GettingSpawnPosition(m_ObjectsData.m_MaxBound.x, Random.Range(m_ObjectsData.m_MinBound.y, m_ObjectsData.m_MaxBound.y));
            }
        }
        else
        {
            //Top or Below of the Screen
            m_TemporaryInstantiate.transform.localPosition = f_GettingSpawnPosition(Random.Range(m_ObjectsData.m_MinBound.x, m_ObjectsData.m_MaxBound.x), (Random.Range(0, 2) == 0) ? m_ObjectsData.m_MaxBound.y : m_ObjectsData.m_MinBound.y);
        }


        //To Setting the Target of the Spawned Gameobject
        m_TemporaryMovement = m_TemporaryInstantiate.GetComponent<Object_Movement>();
        m_TemporaryMovement.m_Target = m_GameObjects.m_Centre;
        // The upper bound of the float overload is included, so speed is between 0.01 and 0.05
        // units per frame.
        m_TemporaryMovement.m_Speed = Random.Range(0.01f, 0.05f);  //Always Change the Speed each Instantiated
    }

    public Vector3 f_GettingSpawnPosition(float x, float y)
    {
        m_SpawnPosition.x = x;
        m_SpawnPosition.y = y;
        // Keeps the object's own depth so only x and y are moved.
        m_SpawnPosition.z = m_TemporaryInstantiate.transform.localPosition.z;

        return m_SpawnPosition;
    }
    #region ======== Struct =========

    //Game Objects - GameObjects
    [System.Serializable]
    public struct s_GameObjects
    {
        public GameObject[] m_Objects;
        public GameObject m_Centre;
    }

    //Object Data - Prefab Values
    [System.Serializable]
    public struct s_ObjectsData
    {
        public Vector2 m_MinBound;
        public Vector2 m_MaxBound;
    }
    #endregion
}
