// The homeland's textbook chooser (OptionalBookManager: the saved selection feeds the attack's
// subjects and English words) and the unlock and change screens, built as PKMain builds them; the
// homeland's own task button (UIContentManager) opens the chooser.
using UnityEngine;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static partial void BeldeMexBooks(GameObject canvas)
        {
            Chooser(canvas);
            OpenBookScreens(canvas);
        }
    }
}
