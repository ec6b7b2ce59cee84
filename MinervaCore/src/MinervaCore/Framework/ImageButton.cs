/*
 * Clickable image: a Panel wrapping an ImageView built from bitmap bytes, which runs an Action on
 * mouse-down and switches style names on hover. The mouse-down handler is attached only when an
 * action is given, so a null action gives an image that just reacts to hover. SetImage replaces
 * the inner view with one built from new bytes at the panel's current size.
 */
using Eto.Drawing;
using Eto.Forms;
using System;


namespace MinervaCore.Framework
{
    public class ImageButton : Panel
    {
        private Action m_onButtonClicked;
        private ImageView m_imageView;

        /// <summary>
        /// Reads and writes the inner image view's ID, not the panel's; SetImage creates a new view
        /// without copying this ID across.
        /// </summary>
        public string Id { get => m_imageView.ID; set => m_imageView.ID = value; }

        public ImageButton(byte[] bitmap, int sizeX, int sizeY, Action onButtonClicked)
        {
            Size size = new Size(sizeX, sizeY);
            m_imageView = Utils.ImageViewFromBitmap(bitmap, size);
            m_imageView.BackgroundColor = Colors.Transparent;
            // The starting style is set on the image view, while the hover handlers below set
            // styles on the panel itself.
            m_imageView.Style = Framework.Styles.Names.MouseOffButton.ToString();
            if (onButtonClicked != null)
            {
                m_onButtonClicked = onButtonClicked;
                MouseDown += Clicked;
            }
            MouseEnter += OnMouseOver;
            MouseLeave += OnMouseLeave;
            Content = m_imageView;
        }

        private void OnMouseOver(object sender, EventArgs args)
        {
            Style = Framework.Styles.Names.MouseOnButton.ToString();
        }

        private void OnMouseLeave(object sender, EventArgs args)
        {
            Style = Framework.Styles.Names.MouseOffButton.ToString();
        }

        private void Clicked(object sender, MouseEventArgs e)
        {
            if (m_onButtonClicked != null)
            {
                m_onButtonClicked();
            }
        }

        public void SetImage(byte[] bitmap)
        {
            // Uses the panel's Size, not the sizeX and sizeY given to the constructor.
            m_imageView = Utils.ImageViewFromBitmap(bitmap, Size);
            Content = m_imageView;
        }
    }
}
