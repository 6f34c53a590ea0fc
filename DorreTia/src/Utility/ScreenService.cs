/*
 * Exposes display information from WinForms Screen through IScreenService. The screen-listing and
 * lookup methods return new ScreenWrapper objects, while the primary screen and screen count are
 * read directly from Screen. Sizes are System.Windows.Size values built from integer pixel bounds.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;

namespace DorreTia.Utility {
    public class ScreenService: IScreenService {
        public Screen PrimaryScreen => Screen.PrimaryScreen;

        public int ScreenCount => Screen.AllScreens.Length;

        public IEnumerable<IScreenWrapper> GetAllScreens() {
            return ScreenWrapper.GetAllScreens();
        }

        public IScreenWrapper GetPrimaryScreen() {
            return ScreenWrapper.GetPrimaryScreen();
        }

        public IScreenWrapper FromRectangle(System.Drawing.Rectangle rect) {
            return ScreenWrapper.FromRectangle(rect);
        }

        /// <summary>
        /// Takes the wrapper's pixel width and height as the size; a null screen throws instead of
        /// giving an empty size.
        /// </summary>
        public Size GetScreenResolution(IScreenWrapper screen) {
            if (screen == null)
                throw new ArgumentNullException(nameof(screen));

            return new Size(screen.Width, screen.Height);
        }

        /// <summary>
        /// Uses the full bounds rather than the working area, so space taken by docked bars is
        /// counted.
        /// </summary>
        public Size PrimaryScreenResolution =>
            new Size(PrimaryScreen.Bounds.Width, PrimaryScreen.Bounds.Height);
    }
}
