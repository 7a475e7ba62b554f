/*
 * Writes a plain-text report of the match around the local player: one line for the player, then
 * the view centre and the zone when they exist, then one indented line for each other player,
 * pickup and dinosaur found. It writes nothing when there is no local player, its object is
 * inactive, or no match manager exists. Private state is read by name: the held weapon through
 * Build.Get and ammo through reflection. Every position passes through Where and Xz, so the map
 * coordinates and the offsets from the player share one flat (x, z) format.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    // What a match shows around the local player (part of `screen`): the player, where the view is centred (the camera
    // rig trails the player by the motion smoothing), the zone, then each live bot, pickup
    // and dinosaur on an active object, nearest first. Positions are (x, z) on the map; "from you" is the offset from the
    // player (x to the right of the screen, z up it). Health is on the players' 0..1 scale.
    public static class World
    {
        public static void Show(TextWriter output)
        {
            NetworkedPlayer me = NetworkedPlayer.myPlayer;
            if (me == null || !me.gameObject.activeInHierarchy || MatchManager.Instance() == null)
            {
                return;
            }
            Vector3 at = me.transform.position;
            Weapon.WeaponDescriptor weapon = Held(me);
            // The private Ammo method is called by reflection with the held weapon's type, and its
            // result is concatenated as text.
            output.WriteLine("you: " + me.name + " at " + Xz(at) + ", health " + Number(me.health) + (me.IsAlive() ? "" : ", dead")
                + (weapon != null ? ", in hand " + Gun(weapon) + ", ammo " + typeof(NetworkedPlayer).GetMethod("Ammo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(me, new object[] { weapon.type }) : "")
                + (me.IsOnDino() ? ", riding " + me.currentDino.dinoType + " (health " + Number(me.currentDino.currentHealth) + ")" : ", on foot"));
            if (FollowPlayer.Instance() != null)
            {
                output.WriteLine("view: centred on " + Where(FollowPlayer.Instance().transform.position, at));
            }
            if (PlayAreaWall.playZoneActive)
            {
                output.WriteLine("zone: centre " + Where(PlayAreaWall.playZoneCenter, at) + ", radius " + Number(PlayAreaWall.playZoneRadius)
                    + (PlayAreaWall.safeZoneActive ? ", shrinking to centre " + Xz(PlayAreaWall.safeZoneCenter) + " radius " + Number(PlayAreaWall.safeZoneRadius) : ", not shrinking"));
            }
            List<(Component thing, string text)> things = new List<(Component, string)>();
            // The local player is excluded here because it already has its own line.
            foreach (NetworkedPlayer player in Object.FindObjectsOfType<NetworkedPlayer>().Where(p => p != me))
            {
                Weapon.WeaponDescriptor held = Held(player);
                things.Add((player, (player is AIPlayer ? "bot " : "player ") + player.name + ", health " + Number(player.health) + (player.IsAlive() ? "" : ", dead")
                    + (held != null ? ", in hand " + Gun(held) : "") + (player.IsOnDino() ? ", riding " + player.currentDino.dinoType : "")));
            }
            foreach (WorldPickup pickup in Object.FindObjectsOfType<WorldPickup>().Where(p => !p.IsHidden()))
            {
                // The branches are tested in order. A weapon or clothing pickup with a null
                // descriptor falls through to the later checks, and anything unmatched is shown by
                // its class name.
                things.Add((pickup, pickup is WeaponPickup gun && gun.gunDescriptor != null ? "gun " + Gun(gun.gunDescriptor)
                    : pickup is ClothingPickup clothing && clothing.descriptor != null ? "armour " + clothing.descriptor.type + " " + clothing.descriptor.rarity
                    : pickup is AmmoPickup ammo ? "ammo " + ammo.ammoType + " x" + ammo.amount
                    : pickup is HealthPickup ? "health pack" : pickup is CratePickup ? "crate" : pickup.GetType().Name));
            }
            foreach (WorldDinosaur dino in Object.FindObjectsOfType<WorldDinosaur>().Where(d => !d.IsHidden()))
            {
                things.Add((dino, "dinosaur " + dino.dinoType + ", health " + Number(dino.currentHealth)));
            }
            // Only things on active objects are listed, sorted by flat distance, so height
            // differences do not change the order.
            foreach (var (thing, text) in things.Where(t => t.thing.gameObject.activeInHierarchy).OrderBy(t => Flat(t.thing.transform.position - at).magnitude))
            {
                output.WriteLine("  " + text + " at " + Where(thing.transform.position, at));
            }
        }

        private static Weapon.WeaponDescriptor Held(NetworkedPlayer player)
        {
            return Build.Get<Weapon.WeaponDescriptor>(player, "currentWeaponDescriptor");
        }

        private static string Gun(Weapon.WeaponDescriptor gun)
        {
            return gun.baseId + " (" + gun.type + ", " + gun.rarity + ")";
        }

        // "(x, z), (dx, dz) from you, D m away".
        private static string Where(Vector3 position, Vector3 from)
        {
            // For example, position (10, 2, 5) from (4, 0, 1) gives offset (6, 0, 4) and yields
            // "(10, 5), (6, 4) from you, 7.2 m away".
            Vector3 offset = Flat(position - from);
            return Xz(position) + ", " + Xz(offset) + " from you, " + Number(offset.magnitude) + " m away";
        }

        private static Vector3 Flat(Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }

        private static string Xz(Vector3 v)
        {
            return "(" + Number(v.x) + ", " + Number(v.z) + ")";
        }

        private static string Number(float value)
        {
            // At most one decimal, with the invariant culture so the separator is always a dot:
            // 7.21 gives "7.2" and 3.0 gives "3".
            return value.ToString("0.#", CultureInfo.InvariantCulture);
        }
    }
}
