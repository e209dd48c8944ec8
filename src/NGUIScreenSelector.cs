/*
 * Treats the screens of all groups as one flat index sequence in group order, used both to name
 * screens and to switch between them. GetScreens builds "group/screen" labels in that order.
 * GetScreen maps a flat index back to a screen by subtracting each group's count in turn.
 * SelectScreen deactivates the screen at the current index and activates the one at the new index.
 * _forceChange makes the first call run even when the index is unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

/** 
 * Class to facilitate dev's ability to toggle between different screens in the NGUI picker.
 */
public class NGUIScreenSelector : MonoBehaviour
{
    [System.Serializable]
    public class ScreenGroup
    {
        public string _name;
        public List<UIRoot> _screens;
        public bool _show = true;
    }

    public List<ScreenGroup> _groups;
    public int _currentScreenIndex = 0;
    public bool _showGroups = true;
    private bool _forceChange = true;

    /**
     * Returns the names of all elements in the screen group.
     */
    public string[] GetScreens()
    {
        if ((_groups == null) || (_groups.Count == 0))
        {
            // With no groups, a single empty entry is returned rather than an empty array.
            return new string[]{string.Empty};
        }

        int n = 0;
        foreach (ScreenGroup group in _groups)
        {
            if (group._screens != null)
            {
                n += group._screens.Count;
            }
        }

        string[] screenStrings = new string[n];

        int i = 0;
        int j = 0;
        do
        {
            if ((_groups[i]._screens != null)
                && (_groups[i]._screens.Count > 0))
            {
                foreach (UIRoot screen in _groups[i]._screens)
                {
                    // Null slots still take an index and are labelled "<unassigned>", which keeps
                    // the labels aligned with GetScreen's indexing.
                    screenStrings[j] = _groups[i]._name+"/"+(screen == null ? "<unassigned>" : screen.gameObject.name);
                    j++;
                }
            }
            i++;
        }
        while (i < _groups.Count);

        return screenStrings;
    }

    /**
     * Disables the currently active element and activates the element at the input index.
     */
    public void SelectScreen(int index)
    {
        if ((_currentScreenIndex == index) && !_forceChange)
        {
            return;
        }

        // Cleared after the first selection, so later calls with an unchanged index return early.
        _forceChange = false;

        UIRoot screen = GetScreen(_currentScreenIndex);
        UIRoot newScreen = GetScreen(index);

        if (screen != null)
        {
            screen.gameObject.SetActive(false);
        }

        if (newScreen != null)
        {
            newScreen.gameObject.SetActive(true);
        }
        
        _currentScreenIndex = index;
    }

    /**
    * Gets the screen or null if nothing found
    */
    private UIRoot GetScreen(int index)
    {
        if (index < 0)
        {
            return null;
        }

        if ((_groups == null) || (_groups.Count == 0))
        {
            return null;
        }

        int groupIndex = 0;
        int offset = 0;
        do
        {
            int screenCount = _groups[groupIndex]._screens == null ? 0 : _groups[groupIndex]._screens.Count;
            // Example: with groups of 2 and 3 screens, index 3 fails 3 < 2, offset becomes 2, then
            // 3 < 5 returns element 1 of the second group.
            if (index < offset + screenCount)
            {
                return _groups[groupIndex]._screens[index-offset];
            }
            offset += screenCount;
            groupIndex++;
        }
        while (groupIndex < _groups.Count);

        // An index past the last screen yields null, so SelectScreen then only deactivates the old
        // screen.
        return null;
    }
}
