using System.Globalization;
using UnityEngine;

/// <summary>
/// Turns the hand to face the pointer while the player is alive.
/// </summary>
public class Hand_Movement : MonoBehaviour
{
    public static Hand_Movement m_Instance;

    private Vector3 m_MousePosition;
    private Vector3 m_PlayerPosition;
    private Vector3 m_Directions;
    private float m_Angle;

    private string[] m_TemporaryArray;
    private Quaternion m_TemporaryQuaternion;

    void Start()
    {
        m_Instance = this;
    }

    void Update()
    {
        if(!Game_Manager.m_Instance.m_GameStatus.m_GameFinished && Game_Manager.m_Instance.m_GameStatus.m_Life.range > 0)
        {
            //Direction Value
            m_MousePosition = Input.mousePosition;
            // The pointer is in screen space, so the hand is projected to screen space before the
            // two are subtracted.
            m_PlayerPosition = Camera.main.WorldToScreenPoint(transform.position);

            //Target Position - Direction 
            m_Directions = m_MousePosition - m_PlayerPosition;

            //Formula to Change The Direction Value into Angle
            m_Angle = Mathf.Atan2(m_Directions.y, m_Directions.x) * Mathf.Rad2Deg;

            //Rotate the Transform
            transform.rotation = Quaternion.AngleAxis(-m_Angle, new Vector3(0,0,-1));
        }
    }

    public Quaternion f_GetRotation()
    {
        return transform.rotation;
    }

    /// <summary>
    /// Parses "(x, y, z, w)" and also accepts the text without parentheses; the numbers are read
    /// with the invariant culture's decimal point, whatever the device's locale.
    /// </summary>
    public Quaternion StringToQuaternion(string sQuaternion)
    {
        //Make Sure the String is in Format "(x, y, z, w)"
        if (sQuaternion.StartsWith("(") && sQuaternion.EndsWith(")"))
        {
            sQuaternion = sQuaternion.Substring(1, sQuaternion.Length - 2);
        }

        //Split String
        m_TemporaryArray = sQuaternion.Split(','); //x, y, z, w

        //Converting from Array to Quaternion
        m_TemporaryQuaternion.x = float.Parse(m_TemporaryArray[0], CultureInfo.InvariantCulture);
        m_TemporaryQuaternion.y = float.Parse(m_TemporaryArray[1], CultureInfo.InvariantCulture);
        m_TemporaryQuaternion.z = float.Parse(m_TemporaryArray[2], CultureInfo.InvariantCulture);
        m_TemporaryQuaternion.w = float.Parse(m_TemporaryArray[3], CultureInfo.InvariantCulture);

        return m_TemporaryQuaternion;
    }
}
