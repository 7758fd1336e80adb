using UnityEngine;

    /// <summary>
    /// Exposes a public Plane field. Start and Update do nothing.
    /// </summary>
    public class PlaneScript : MonoBehaviour
    {
        public Plane plane;        
        
        // Use this for initialization
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
        }
    }
