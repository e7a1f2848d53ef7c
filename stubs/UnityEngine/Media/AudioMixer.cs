// Stand-in for Unity's AudioMixer and AudioMixerGroup: exposed parameters in a dictionary and a tree of named groups (always a "Master").
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
        public AudioMixer audioMixer { get; internal set; }
        internal string path;
    }

    public class AudioMixer : Object
    {
        Dictionary<string, float> m_Params = new Dictionary<string, float>();
        List<AudioMixerGroup> m_Groups;

        internal AudioMixer() { }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        List<AudioMixerGroup> Groups
        {
            get
            {
                if (m_Groups == null || (m_Groups.Count > 0 && !ReferenceEquals(m_Groups[0].audioMixer, this)))
                {
                    var old = m_Groups;
                    m_Groups = new List<AudioMixerGroup>();
                    if (old == null) Add("Master", "Master");
                    else foreach (var g in old) Add(g.name, g.path);
                }
                return m_Groups;
            }
        }

        AudioMixerGroup Add(string name, string path)
        {
            var g = new AudioMixerGroup { name = name, path = path, audioMixer = this };
            m_Groups.Add(g);
            return g;
        }

        // Declares a group under parent (Master when null); Unity builds these in the editor, the stand-in's host builds them here.
        internal AudioMixerGroup AddGroup(string name, AudioMixerGroup parent = null)
        {
            var groups = Groups;
            string parentPath = parent != null ? parent.path : groups[0].path;
            return Add(name, parentPath + "/" + name);
        }

        // Groups whose path has subPath as a run of whole segments: the group itself and everything below it.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = "/" + (subPath ?? "").Trim('/') + "/";
            var found = new List<AudioMixerGroup>();
            foreach (var g in Groups) if (key == "//" || ("/" + g.path + "/").Contains(key)) found.Add(g);
            return found.ToArray();
        }

        public bool SetFloat(string name, float value)
        {
            var d = new Dictionary<string, float>(m_Params) { [name] = value };
            m_Params = d;
            return true;
        }
        public bool GetFloat(string name, out float value) => m_Params.TryGetValue(name, out value);
        public bool ClearFloat(string name)
        {
            if (!m_Params.ContainsKey(name)) return false;
            var d = new Dictionary<string, float>(m_Params); d.Remove(name); m_Params = d;
            return true;
        }
    }
}

namespace StandIn
{
    public static partial class Engine
    {
        // The groups a mixer asset holds (made in Unity's editor): the host declares them by name, under Master.
        public static void AddMixerGroups(UnityEngine.Audio.AudioMixer mixer, params string[] names)
        {
            foreach (var n in names) mixer.AddGroup(n);
        }
    }
}
