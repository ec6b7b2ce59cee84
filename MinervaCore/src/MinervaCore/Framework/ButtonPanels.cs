/*
 * Static helpers that each build a SimpleLayout at the parent's current size and place text
 * buttons in it. One gives a Back and Next pair, and the other a single Log-in button. The
 * caller's actions are handed straight to the buttons, and the layout gets the button style name.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace MinervaCore.Framework
{
    static public class ButtonPanels
    {
        static public Layout BackNextButtons(Panel parent, Action onBackButtonPressed, Action onNextButtonPressed)
        {
            SimpleLayout layout = new SimpleLayout(parent.Size);
            layout.Style = Styles.Names.Button.ToString();
            TextButton backButton = new TextButton("Back", onBackButtonPressed);
            TextButton nextButton = new TextButton("Next", onNextButtonPressed);
            // Both buttons share the second argument 0.1 and differ only in the first, 0.8 for
            // Back and 0.9 for Next.
            layout.AddWithFixedSize(backButton, 0.8, 0.1);
            layout.AddWithFixedSize(nextButton, 0.9, 0.1);
            return layout;
        }

        static public Layout LoginButtons(Panel parent,  Action onLoginButtonPressed)
        {
            SimpleLayout layout = new SimpleLayout(parent.Size);
            layout.Style = Styles.Names.Button.ToString();
            TextButton loginButton = new TextButton("Log-in", onLoginButtonPressed);
            // The Log-in button uses 0.15 as its second argument, while the Back and Next buttons
            // use 0.1.
            layout.AddWithFixedSize(loginButton, 0.8, 0.15);
            return layout;
        }
       
    }
}
