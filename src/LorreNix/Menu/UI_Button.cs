/*
 * Colours a UI Image from pointer hover and an externally set active state, and records clicks as
 * a flag for another component to poll. Update reapplies the colour each frame with active over
 * hover over base, and SetClick, GetClick and ResetClick form a set-then-consume handshake used by
 * UI_LeftPanel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorreNix.Menu
{
    [ExecuteInEditMode]
    public class UI_Button : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Color color;
        public Color colorHover;
        public Color colorActive;

        private Image _buttonImage;
        private bool _isHover;
        private bool _isActive;
        private bool _isClicked;

        // Use this for initialization
        void Start( )
        {
            // Needs an Image on the same object; Update writes to it every frame.
            _buttonImage = GetComponent<Image>( );
        }

        // Update is called once per frame
        void Update( )
        {
            _buttonImage.color = color;

            if ( _isHover )
            {
                _buttonImage.color = colorHover;
            }

            // Checked last so an active button keeps colorActive even under the pointer.
            if ( _isActive )
            {
                _buttonImage.color = colorActive;
            }
        }

        public void setActive( bool active )
        {
            _isActive = active;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isHover = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isHover = false;
        }

        /// <summary>
        /// The flag stays set until ResetClick, so a poller sees each click once.
        /// </summary>
        public void SetClick()
        {
            _isClicked = true;
        }

        public bool GetClick()
        {
            return _isClicked;
        }

        public void ResetClick()
        {
            _isClicked = false;
        }
    }
}
