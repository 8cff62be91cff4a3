using System;
using System.Collections.Generic;

namespace MercuryControl
{
    /// <summary>
    /// A named equalizer profile of the profile manager.
    /// </summary>
    public class UserPreference
    {
        public string _label;

        public UserPreference(string label)
        {
            _label = label;
        }
    }

    /// <summary>
    /// The equalizer profiles. Index 0 is the default profile, which the profile manager never
    /// renames or deletes; names are unique.
    /// </summary>
    public class EqualizerData
    {
        public List<UserPreference> _upCol = new List<UserPreference>();
        public int current = 0;

        public EqualizerData()
        {
            _upCol.Add(new UserPreference("Default"));
        }

        public UserPreference GetCurrent()
        {
            return _upCol[current];
        }

        public bool AddProfile(UserPreference up)
        {
            if (_upCol.Exists(p => p._label == up._label))
                return false;
            _upCol.Add(up);
            return true;
        }

        public bool RenameProfile(int index, string label)
        {
            if (_upCol.Exists(p => p._label == label))
                return false;
            _upCol[index]._label = label;
            return true;
        }

        public void DeleteProfile(int index)
        {
            _upCol.RemoveAt(index);
            if (current >= _upCol.Count)
                current = _upCol.Count - 1;
        }
    }
}
