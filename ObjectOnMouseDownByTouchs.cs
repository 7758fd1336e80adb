using UnityEngine;

public class ObjectOnMouseDownByTouchs : MonoBehaviour 
{
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () 
	{
        //
        // Send a message to objects hit by screen touches
        //
        int camCount = Camera.allCameras.Length;
        // Cameras are tried from the last index to the first, and the first camera whose ray hits
        // wins.
        for (int i = camCount - 1; i >= 0; i--)
        {
         
            RaycastHit hit = new RaycastHit();
            bool isRayToObject = false;
            for (int j = 0; j < Input.touchCount; ++j)
            {
                // Only touches that began this frame count, so a held finger sends one message,
                // not one per frame.
                if (Input.GetTouch(j).phase.Equals(TouchPhase.Began))
                {
                    // Construct a ray from the current touch coordinates
                    Ray ray = Camera.allCameras[i].ScreenPointToRay(Input.GetTouch(j).position);
                    // The ray is limited to the camera's far plane and to the layers it renders,
                    // so hidden objects are never hit.
                    if (Physics.Raycast(ray, out hit, Camera.allCameras[i].farClipPlane, Camera.allCameras[i].cullingMask))
                    {
                        hit.transform.gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
                        isRayToObject = true;
                        // Only the first hit touch is handled per frame, so other new touches in
                        // that same frame are ignored.
                        break;
                    }
                }
            }
            if (isRayToObject)
            {
                break;
            }
        }
	}
}
