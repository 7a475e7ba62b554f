// Stand-in for Unity: UnityEngine.Animation (legacy). Plays the clips the host added (AddClip, a stand-in extra)
// by Time.deltaTime, sending their events with SendMessage; isPlaying until the clip and the queue end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private List<AnimationClipData> m_Clips = new List<AnimationClipData>();
        [NonSerialized] private ClipPlayback m_Playing;
        [NonSerialized] private Queue<AnimationClipData> m_Queued;

        // Unity: the default clip plays when the component is enabled.
        public bool playAutomatically = true;

        // Stand-in extra: the clips of this component; the first one added is the default clip.
        public void AddClip(AnimationClipData clip)
        {
            m_Clips.Add(clip);
        }

        public bool isPlaying
        {
            get { return m_Playing != null && !m_Playing.done; }
        }

        public bool Play()
        {
            return m_Clips.Count > 0 && Play(m_Clips[0].name);
        }

        // A clip that is already playing goes on (Rewind or Stop restarts it); an unknown clip plays nothing.
        public bool Play(string animation)
        {
            AnimationClipData clip = m_Clips.Find(c => c.name == animation);
            if (clip == null)
            {
                return false;
            }
            if (!isPlaying || m_Playing.clip != clip)
            {
                Begin(clip);
            }
            return true;
        }

        // Plays the clip once the playing one (and those queued before it) have ended.
        public AnimationState PlayQueued(string animation)
        {
            AnimationClipData clip = m_Clips.Find(c => c.name == animation);
            if (clip == null)
            {
                return null;
            }
            if (isPlaying)
            {
                (m_Queued ?? (m_Queued = new Queue<AnimationClipData>())).Enqueue(clip);
            }
            else
            {
                Begin(clip);
            }
            return new AnimationState();
        }

        public void Stop()
        {
            Begin(null);
            m_Queued = null;
        }

        public void Rewind()
        {
            if (isPlaying)
            {
                m_Playing.time = 0f;
            }
        }

        private void Begin(AnimationClipData clip)
        {
            if (m_Playing != null)
            {
                m_Playing.replaced = true;
            }
            m_Playing = clip != null ? new ClipPlayback(clip) : null;
        }

        private void OnEnable()
        {
            if (playAutomatically && !isPlaying)
            {
                Play();
            }
        }

        private void Update()
        {
            ClipPlayback playing = m_Playing;
            if (playing == null || !playing.Advance(Time.deltaTime, this))
            {
                return;
            }
            if (m_Queued != null && m_Queued.Count > 0)
            {
                Begin(m_Queued.Dequeue());
            }
            else if (playing.clip.next != null)
            {
                Play(playing.clip.next);
            }
        }
    }
}
