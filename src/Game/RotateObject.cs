/*
 * Spins its object every frame by Rotation in degrees per second, scaled by m_Speed; for example,
 * Rotation (0, 90, 0) with speed 2 turns 180 degrees around Y each second.
 */
using UnityEngine;

namespace Game
{
    public class RotateObject : MonoBehaviour
    {
        [SerializeField]
        private Vector3 m_Rotation;
        [SerializeField]
        private float m_Speed = 1;
        private Transform m_MyTransf;

        public Vector3 Rotation { set { m_Rotation = value; } get { return m_Rotation; } }

        // Use this for initialization
        void Start()
        {
            m_MyTransf = this.transform;
        }

        // Update is called once per frame
        void Update()
        {
            m_MyTransf.Rotate(Rotation * m_Speed * Time.deltaTime);
        }
    }
}
