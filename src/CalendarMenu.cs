/*
 * Menu screen whose enter hook does nothing and whose Show only runs the base version.
 */
using UnityEngine;

public class CalendarMenu : MenuScreenBase {
    public override void WillEnterMenu() {
    }

    public override void Show() {
        base.Show();
    }
}
