// Stand-in for the Easy Mobile plugin: Sharing (the native share sheet; records the pictures it was asked to share).
using System.Collections.Generic;
using UnityEngine;

namespace EasyMobile
{
    public static class Sharing
    {
        // Extra for tests: a picture handed to the share sheet.
        public class SharedImage
        {
            public Texture2D Texture;
            public string Filename;
            public string Message;
        }

        // Extra for tests: every picture shared, in order.
        public static readonly List<SharedImage> Shared = new List<SharedImage>();

        static Sharing()
        {
            Engine.OnReset += () => Shared.Clear();
        }

        public static void ShareTexture2D(Texture2D texture, string filename, string message = "")
        {
            Shared.Add(new SharedImage { Texture = texture, Filename = filename, Message = message });
        }
    }
}
