/*
 * Swaps the sprites of a row of HUD control icons to match the player's input state. Start
 * subscribes to the player's T1, T2 and T3 input events and to its validate and cancel events,
 * then shows the default set. Each handler writes sprite i of one list into image i, so every
 * sprite list must hold at least as many entries as controlsReferences. Validate and cancel both
 * return the icons to the defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Com.GarteTro.Kuker.Player;

namespace Com.GarteTro.Kuker.Hud
{
    public class ControlDisplayer : MonoBehaviour
    {
        [SerializeField]
        protected List<Image> controlsReferences;
        [SerializeField]
        protected List<Sprite> controlsDisplayDefault;
        [SerializeField]
        protected List<Sprite> controlsDisplayOnT1Input;
        [SerializeField]
        protected List<Sprite> controlsDisplayOnT2Input;
        [SerializeField]
        protected List<Sprite> controlsDisplayOnT3Input;
        [SerializeField]
        protected List<Sprite> controlsDisplayOnTurretOptions;

        void Start()
        {
            Player.Player.Instance.OnT1Input += Player_OnT1Input;
            Player.Player.Instance.OnT2Input += Player_OnT2Input;
            Player.Player.Instance.OnT3Input += Player_OnT3Input;
            Player.Player.Instance.OnValidateInput += Player_OnValidateInput;
            Player.Player.Instance.OnCancelInput += Player_OnCancelInput;
            // Called directly so the icons start on the default sprites before any input arrives.
            Player_OnValidateInput();
        }

        private void Player_OnValidateInput()
        {
            for (int i = 0; i < controlsReferences.Count; i++)
            {
                controlsReferences[i].sprite = controlsDisplayDefault[i];
            }
        }

        private void Player_OnT1Input()
        {
            for (int i = 0; i < controlsReferences.Count; i++)
            {
                controlsReferences[i].sprite = controlsDisplayOnT1Input[i];
            }
        }

        private void Player_OnT2Input()
        {
            for (int i = 0; i < controlsReferences.Count; i++)
            {
                controlsReferences[i].sprite = controlsDisplayOnT2Input[i];
            }
        }

        private void Player_OnT3Input()
        {
            for (int i = 0; i < controlsReferences.Count; i++)
            {
                controlsReferences[i].sprite = controlsDisplayOnT3Input[i];
            }
        }

        private void Player_OnCancelInput()
        {
            for (int i = 0; i < controlsReferences.Count; i++)
            {
                controlsReferences[i].sprite = controlsDisplayDefault[i];
            }
        }
    }



}
