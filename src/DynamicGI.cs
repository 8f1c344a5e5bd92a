/*
 * Refreshes global illumination for this object's Renderer materials every frame; it requires a
 * Renderer component.
 */
using UnityEngine;

namespace VRPlayerSDK
{
    public class DynamicGI : MonoBehaviour
    {
        private void Start()
        {
            
        }

        private void Update()
        {
            gameObject.GetComponent<Renderer>().UpdateGIMaterials();
        }
    }
}
