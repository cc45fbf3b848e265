/*
 * Shows the house's remaining life by setting the fill amount of the Image on this GameObject
 * whenever House raises its static life-change event.
 */
using UnityEngine;
using UnityEngine.UI;
using Com.GarteTro.Kuker;

namespace Com.GarteTro {
    public class HealthView : MonoBehaviour
    {
        [SerializeField, ExecuteInEditMode, Range(0, 1)] float health = 1;

        private void Start()
        {
            House.OnLifeChange += House_OnLifeChange;
        }

        private void House_OnLifeChange(float ratioLifeBar)
        {
            var imageComponent = this.gameObject.GetComponent<Image>();
            imageComponent.fillAmount = ratioLifeBar; 
        }

        private void OnDestroy()
        {
            // The event is static and outlives this view, so the handler is removed here to stop
            // it running on a destroyed object.
            House.OnLifeChange -= House_OnLifeChange;
        }
    }
}
