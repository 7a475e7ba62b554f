// Stand-in helper (internal): plays one AnimationClipData, advancing its time, sending its events and setting its
// active-state keys.
namespace UnityEngine
{
    internal class ClipPlayback
    {
        public readonly AnimationClipData clip;
        public float time;
        public bool done;      // the end was reached (events up to the end are sent)
        public bool replaced;  // the owner switched to another playback, even from inside an event

        public ClipPlayback(AnimationClipData clip)
        {
            this.clip = clip;
        }

        // Advances by dt and sends the events whose time was passed; true when the end is reached this call.
        public bool Advance(float dt, Component owner)
        {
            if (done)
            {
                return false;
            }
            float from = time;
            time += dt;
            bool ended = time >= clip.length;
            // A key or event is passed when it lies in [from, time), or at the very end once the clip ends.
            bool Passed(float t) => t >= from && (t < time || (ended && t <= clip.length));
            foreach (var e in clip.events.ToArray())
            {
                if (Passed(e.time))
                {
                    owner.gameObject.SendMessage(e.method, e.argument, SendMessageOptions.DontRequireReceiver);
                    if (replaced)
                    {
                        return false;
                    }
                }
            }
            foreach (var k in clip.activeKeys)
            {
                if (Passed(k.time))
                {
                    foreach (Transform child in owner.transform)
                    {
                        if (child.name == k.child)
                        {
                            child.gameObject.SetActive(k.active);
                        }
                    }
                }
            }
            if (ended)
            {
                time = clip.length;
                done = true;
            }
            return ended;
        }
    }
}
