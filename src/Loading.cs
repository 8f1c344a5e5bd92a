/*
 * Shows or hides a loading object together with its background. One Show overload first places the
 * loading object at a given position and rotation.
 */
using UnityEngine;

namespace VRPlayerSDK
{
    public class Loading : MonoBehaviour
    {
        [SerializeField]
        public GameObject loadingGo;
        
        [SerializeField]
        public GameObject backGround;


        public virtual void Hide()
        {
            loadingGo.SetActive(false);
            backGround.SetActive(false);
        }

        public virtual void Show()
        {
            loadingGo.SetActive(true);
            backGround.SetActive(true);
        }

        public virtual void Show(Vector3 pos,Quaternion quaternion)
        {
            // Only the loading object is moved; the background keeps its own transform.
            loadingGo.transform.position = pos;
            loadingGo.transform.rotation = quaternion;
            loadingGo.SetActive(true);
            backGround.SetActive(true);
        }
    }
}
