/*
 * Tests player and bot behaviour inside a running match. Each test opens TestGame.InMatch, moves
 * players with Place, deals damage through the HitCheck RPC and hands out weapons through the
 * PickUp RPC. It reads private state by name through Field, and polls with half-second waits where
 * the AI takes a varying time to act. Bots() is the shared way to list the AI: living bots in
 * view-id order, so an index names the same bot between calls until one of them dies. Many checks
 * set fields or static zone values directly to force a situation instead of waiting for it.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Dead bots are left out, and the order is by photon view id. After a death the indices
        /// shift, so tests that need a living bot after kills call this again.
        /// </summary>
        static AIPlayer[] Bots()
        {
            return UnityEngine.Object.FindObjectsOfType<AIPlayer>().Where(b => b.IsAlive()).OrderBy(b => b.photonView.viewID).ToArray();
        }

        // Puts a player somewhere, moving a bot's agent with it.
        static void Place(NetworkedPlayer player, Vector3 position)
        {
            // A bot's NavMesh agent is warped as well as its transform. Setting only the transform
            // would leave the agent at its old position to steer from.
            AIPlayer bot = player as AIPlayer;
            if (bot != null)
            {
                bot.navAgent.Warp(position);
            }
            player.transform.position = position;
        }

        static void Hit(NetworkedPlayer target, NetworkedPlayer shooter, float damage, Weapon.Effect effect = Weapon.Effect.NONE)
        {
            // Sends HitCheck to all clients with the damage, a zero point, a forward direction,
            // and the shooter's view id and AI view id, which decide who gets credit for a kill.
            // Effect defaults to NONE.
            target.photonView.RPC("HitCheck", PhotonTargets.All, damage, Vector3.zero, Vector3.forward, shooter.photonView.viewID, shooter.AiPhotonViewId(), effect);
        }

        static WeaponPickup Arm(NetworkedPlayer player, Weapon.Type type, WeaponPickup gun = null)
        {
            // Without a given pickup, a random common weapon of the type is made. The PickUp RPC
            // goes to the master client with the player's view id. Returning the pickup lets a
            // test hand the same one over again.
            gun = gun ?? WeaponPickup.CreateRandom(Rarity.COMMON, type);
            gun.photonView.RPC("PickUp", PhotonTargets.MasterClient, player.photonView.viewID);
            return gun;
        }

        static T Field<T>(object target, string name)
        {
            // Reads the member of the target with this name through Build.Get. The tests use it
            // for private bot and player state such as state, healthPacks and ammo counts.
            return Build.Get<T>(target, name);
        }

        /// <summary>
        /// Each row gives the exact aim strength, heal threshold and fire delay that every living
        /// bot must hold at that difficulty: EASY is 0.9, 0.3 and 2, and PRO is 12, 0.8 and 0. A
        /// solo match runs in offline mode.
        /// </summary>
        [Theory]
        [InlineData(Difficulty.EASY, 0.9f, 0.3f, 2f)]
        [InlineData(Difficulty.MEDIUM, 1f, 0.6f, 1f)]
        [InlineData(Difficulty.HARD, 2f, 0.8f, 0.5f)]
        [InlineData(Difficulty.PRO, 12f, 0.8f, 0f)]
        public void J05_ASoloMatchAtEachDifficultyGivesTheBotsItsAimHealThresholdAndFireDelay(Difficulty difficulty, float aim, float heal, float fireDelay)
        {
            using (TestGame.InMatch(difficulty))
            {
                Assert.True(PhotonNetwork.offlineMode);
                Assert.Equal(difficulty, GameController.difficulty);
                AIPlayer[] bots = Bots();
                Assert.NotEmpty(bots);
                foreach (AIPlayer bot in bots)
                {
                    Assert.Equal(new[] { aim, heal, fireDelay },
                        new[] { Field<float>(bot, "aimStrength"), Field<float>(bot, "healThreshold"), Field<float>(bot, "fireDelay") });
                }
            }
        }

        [Fact]
        public void J12_TouchMovesAimsFiresAndTapsAnAttack()
        {
            using (var game = TestGame.InMatch())
            {
                NetworkedPlayer me = NetworkedPlayer.myPlayer;
                // The bots are sent to a far corner so that none is near the player while its
                // movement and aim are measured.
                foreach (AIPlayer bot in Bots())
                {
                    Place(bot, new Vector3(45f, 0f, 45f));
                }
                Place(me, Vector3.zero);

                // Two fingers: the left half moves (a drag up the screen walks away from the camera, +z a little to the
                // left, where the finger is) at half the run speed while the right half aims where it is dragged and fires.
                game.Run("touch 0 400 500", "drag 0 400 700", "touch 1 1400 500", "drag 1 1600 500", "wait 1", "release 0");
                Vector3 moved = me.transform.position;
                Assert.InRange(moved.magnitude, 1.8f, 2.5f);
                Assert.InRange(Vector3.Angle(moved, Vector3.forward), 5f, 30f);
                Assert.True(me.fireEffect.IsPlaying());
                // A fire effect within a degree of +x shows that the right finger's 200-pixel
                // drag, to x 1600, aimed straight right.
                Assert.True(Vector3.Angle(me.fireEffect.transform.forward, Vector3.right) < 1f);
                game.Run("release 1", "wait 2");
                Assert.False(me.fireEffect.IsPlaying());

                // A tap attacks once, turning to an enemy within reach (aim assist): the bot is punched.
                AIPlayer target = Bots()[0];
                // The bot is placed 1.2 units to the player's left, so the tap's aim assist must
                // turn the player from +x round to -x and land a punch.
                Place(target, me.transform.position + new Vector3(-1.2f, 0f, 0f));
                game.Run("touch 1 1400 500", "release 1", "wait 0.5");
                Assert.True(Vector3.Angle(me.fireEffect.transform.forward, Vector3.left) < 1f);
                Assert.True(target.health < target.maxHealth);

                // A finger lifted while the scoreboard hides the sticks stops the walk.
                game.Run("touch 0 400 500", "drag 0 400 700", "wait 0.5", "press ScoresButton", "release 0", "press ScoresButton", "wait 0.5");
                Vector3 stopped = me.transform.position;
                game.Run("wait 1");
                Assert.True(Vector3.Distance(stopped, me.transform.position) < 0.1f);
            }
        }

        [Fact]
        public void J32_MotionSmoothingIsTheSecondsTheCameraRigTrailsThePlayer()
        {
            // MotionSmoothing is set to 1 in settings before the match. The 5-second wait lets the
            // rig settle, so the distance measured afterwards is only its lag behind the 10-unit
            // jump; one second later it still trails by 3 to 4.5 units.
            using (var game = TestGame.InMatch(Difficulty.MEDIUM, "press SettingsButton", "slide MotionSmoothing 1", "press Dismiss"))
            {
                NetworkedPlayer me = NetworkedPlayer.myPlayer;
                Transform rig = FollowPlayer.Instance().transform;
                game.Run("wait 5");
                Place(me, me.transform.position + new Vector3(10f, 0f, 0f));
                game.Run("wait 1");
                Assert.InRange(Vector3.Distance(me.transform.position, rig.position), 3f, 4.5f);
            }
        }

        [Fact]
        public void J15_BotsFillTheMatchWanderFightHealAndDie()
        {
            using (var game = TestGame.InMatch())
            {
                AIPlayer[] bots = Bots();
                // One place in the room is kept for the local player. With 12 places there are at
                // most 11 bots, and fewer if MaxAiPlayers(0) is smaller.
                Assert.Equal(Math.Min(ServerSideSettings.CurrentSettings().MaxAiPlayers(0), PhotonNetwork.room.MaxPlayers - 1), bots.Length);
                Vector3[] spawns = bots.Select(b => b.transform.position).ToArray();
                game.Run("wait 3");
                // At least half the bots, rounded down by integer division, must have moved more
                // than a unit from their spawn within 3 seconds. With 9 bots that is 4.
                Assert.True(bots.Count(b => Vector3.Distance(b.transform.position, spawns[Array.IndexOf(bots, b)]) > 1f) >= bots.Length / 2);
                Assert.DoesNotContain(bots, b => Field<string>(b, "state") == "idle" || Field<string>(b, "state") == "dead");

                // An armed bot that has been near the player and then sees them attacks instead of retreating.
                AIPlayer near = bots[3];
                Place(near, NetworkedPlayer.myPlayer.transform.position + new Vector3(12f, 0f, 0f));
                Arm(near, Weapon.Type.LIGHT);
                game.Run("wait 2");
                Place(near, NetworkedPlayer.myPlayer.transform.position + new Vector3(5f, 0f, 0f));
                bool attacking = false;
                for (int i = 0; i < 20 && !attacking; i++)
                {
                    game.Run("wait 0.5");
                    attacking = Field<string>(near, "state") == "attacking";
                }
                Assert.True(attacking);

                // Two armed bots meeting far from the rest shoot each other.
                AIPlayer a = bots[0], b2 = bots[1];
                // Every other bot and the player are sent to far corners, so the pair at x 20 and
                // x 26, six units apart, has only each other. The violentOffScreen field is set on
                // both, and the loop waits up to 20 seconds for either one to lose health.
                foreach (AIPlayer bot in bots.Skip(2))
                {
                    Place(bot, new Vector3(-45f, 0f, -45f));
                }
                Place(NetworkedPlayer.myPlayer, new Vector3(-45f, 0f, 45f));
                Place(a, new Vector3(20f, 0f, 0f));
                Place(b2, new Vector3(26f, 0f, 0f));
                foreach (AIPlayer bot in new[] { a, b2 })
                {
                    Arm(bot, Weapon.Type.LIGHT);
                    Build.Set(bot, "violentOffScreen", true);
                }
                for (int i = 0; i < 40 && a.health == a.maxHealth && b2.health == b2.maxHealth; i++)
                {
                    game.Run("wait 0.5");
                }
                Assert.True(a.health < a.maxHealth || b2.health < b2.maxHealth);

                // A hurt armed bot with a health pack, away from the others and with no loot left, stops to heal.
                AIPlayer hurt = bots[2];
                Place(hurt, new Vector3(45f, 0f, -45f));
                Arm(hurt, Weapon.Type.LIGHT);
                foreach (WorldPickup loot in UnityEngine.Object.FindObjectsOfType<WorldPickup>())
                {
                    // Hiding all loot leaves the bot nothing to fetch. The GiveHealthPickup RPC is
                    // sent with -1, and health and healthTarget are both set to 0.2. Healing
                    // counts only once health rises above 0.2 and healthPacks is back to 0, within
                    // 45 seconds of polling.
                    loot.Hide();
                }
                hurt.photonView.RPC("GiveHealthPickup", PhotonTargets.All, -1);
                Build.Set(hurt, "health", 0.2f);
                Build.Set(hurt, "healthTarget", 0.2f);
                bool healed = false;
                for (int i = 0; i < 90 && !healed; i++)
                {
                    game.Run("wait 0.5");
                    healed = hurt.health > 0.2f && Field<int>(hurt, "healthPacks") == 0;
                }
                Assert.True(healed);

                // A killed bot is out of the scoreboard and the feed, dead, and gone after a few seconds.
                AIPlayer victim = Bots().Last(b => b != a && !b.IsOnDino());
                int before = MatchManager.Instance().ScoresList().Count;
                Hit(victim, a, 5f);
                Assert.True(victim.isDead);
                Assert.Equal("dead", Field<string>(victim, "state"));
                Assert.Equal(before - 1, MatchManager.Instance().ScoresList().Count);
                game.Run("wait 4");
                Assert.True(victim == null);
            }
        }

        [Fact]
        public void ArmourCutsDamageAndAKillCountsForTheKiller()
        {
            using (var game = TestGame.InMatch())
            {
                AIPlayer[] bots = Bots();
                AIPlayer target = bots[0], shooter = bots[1];
                Hit(target, shooter, 0.4f);
                // From full health the first 0.4 hit leaves 0.6, so the bot starts at 1 and takes
                // the hit in full.
                Assert.Equal(0.6f, target.health, 4);

                // Full rare armour stops its share of the damage.
                Clothing.ClothingComboDescriptor[] armour = Field<Clothing.ClothingComboDescriptor[]>(target, "clothing");
                // Every clothing slot gets rare armour of 0.5. The same 0.4 hit then takes only
                // 0.2, so health drops from 0.6 to 0.4.
                for (int i = 0; i < armour.Length; i++)
                {
                    armour[i] = new Clothing.ClothingComboDescriptor { rarity = Rarity.RARE, _actualArmor = 0.5f, _actualSpeed = 1f };
                }
                Hit(target, shooter, 0.4f);
                Assert.Equal(0.4f, target.health, 4);

                // A stun holds the player still for a moment.
                Hit(target, shooter, 0.1f, Weapon.Effect.STUN);
                Assert.True(target.MovementLocked());
                game.Run("wait 1.1");
                Assert.False(target.MovementLocked());

                // Health is about 0.3 here, so a hit of 1 kills even if the armour stops half of
                // it. The kill is credited to the entry found by the shooter's AI view id, and the
                // target's entry is gone.
                Hit(target, shooter, 1f);
                Assert.True(target.isDead);
                ScoreboardEntry killer = MatchManager.Instance().ScoresList().Single(s => s.aiPhotonViewId == shooter.AiPhotonViewId());
                Assert.Equal(1, killer.kills);
                Assert.DoesNotContain(MatchManager.Instance().ScoresList(), s => s.aiPhotonViewId == target.AiPhotonViewId());
            }
        }

        [Fact]
        public void TheLocalPlayersDeathRanksItAmongTheLivingAndEndsTheMatch()
        {
            using (var game = TestGame.InMatch())
            {
                AIPlayer[] bots = Bots();
                // bots is read before bots[0] dies, so its length N counts every bot, and the
                // match holds N+1 players. The player dies second and ranks N: with 9 bots that is
                // 9/10. Spectating then moves to the killer, bots[1].
                Hit(bots[0], bots[1], 5f);
                Hit(NetworkedPlayer.myPlayer, bots[1], 5f);
                Assert.True(NetworkedPlayer.myPlayer.isDead);
                Assert.Same(bots[1], NetworkedPlayer.observerPlayer);
                Assert.True(bots[1].spectated);
                game.Run("wait 5");
                Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
                Assert.Equal(bots.Length + "/" + (bots.Length + 1), MenuMatchOverMP.Instance().GetComponentsInChildren<UnityEngine.UI.Text>(true).Single(t => t.name == "rankValueText").text);
            }
        }

        [Fact]
        public void TheLastPlayerStandingWins()
        {
            using (var game = TestGame.InMatch())
            {
                foreach (AIPlayer bot in Bots())
                {
                    // Every bot dies through the Die RPC, leaving the player alone. The expected
                    // 1/10 means this match holds the player and nine bots.
                    bot.photonView.RPC("Die", PhotonTargets.All, Vector3.down, 0f);
                }
                game.Run("wait 5");
                Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
                Assert.Equal("1/10", MenuMatchOverMP.Instance().GetComponentsInChildren<UnityEngine.UI.Text>(true).Single(t => t.name == "rankValueText").text);
            }
        }

        [Fact]
        public void OutsideTheZoneHealthDrainsToABoundsDeath()
        {
            using (var game = TestGame.InMatch())
            {
                NetworkedPlayer me = NetworkedPlayer.myPlayer;
                AIPlayer bot = Bots()[0];
                // The static zone is shrunk to a radius of 2 at (-40, 0, -40), with the player at
                // its centre and the bot 80 units off on each axis. After one second only the bot
                // has lost health.
                PlayAreaWall.playZoneCenter = new Vector3(-40f, 0f, -40f);
                PlayAreaWall.playZoneRadius = 2f;
                Place(me, new Vector3(-40f, 0f, -40f));
                Place(bot, new Vector3(40f, 0f, 40f));
                game.Run("wait 1");
                Assert.Equal(me.maxHealth, me.health);
                Assert.True(bot.health < bot.maxHealth);
                for (int i = 0; i < 30 && !bot.isDead; i++)
                {
                    // The bot is put back outside every half second, so its own movement can't
                    // carry it into the zone. The drain has up to 15 seconds to kill it, and then
                    // the Killed text must contain gr_.
                    Place(bot, new Vector3(40f, 0f, 40f));
                    game.Run("wait 0.5");
                }
                Assert.True(bot.isDead);
                Assert.Contains("gr_", UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Single(t => t.name == "Killed").text);
            }
        }

        [Fact]
        public void GunsBringTheirAmmoSpendItAndADryGunSwitchesBack()
        {
            using (var game = TestGame.InMatch())
            {
                NetworkedPlayer me = NetworkedPlayer.myPlayer;
                // Melee can be checked and spent with no pickup at all. Light ammo can be neither
                // checked nor spent until a light gun is taken.
                Assert.True(me.CheckAmmo(Weapon.Type.MELEE) && me.SpendAmmo(Weapon.Type.MELEE));
                Assert.False(me.CheckAmmo(Weapon.Type.LIGHT) || me.SpendAmmo(Weapon.Type.LIGHT));

                WeaponPickup first = Arm(me, Weapon.Type.LIGHT);
                // Picking up a light gun fills light ammo to its descriptor's capacity, equips the
                // gun and puts it in gun slot 1. Spending capacity times empties it exactly, so
                // one more spend fails.
                int capacity = Field<Weapon.WeaponDescriptor>(me, "lightDescriptor").capacity;
                Assert.Equal(capacity, Field<int>(me, "lightAmmo"));
                Assert.Equal(Weapon.Type.LIGHT, Field<Weapon.WeaponDescriptor>(me, "currentWeaponDescriptor").type);
                Assert.Equal(Weapon.Type.LIGHT, NetworkedPlayer.myGunDescriptors[1].type);
                for (int i = 0; i < capacity; i++)
                {
                    Assert.True(me.SpendAmmo(Weapon.Type.LIGHT));
                }
                Assert.False(me.SpendAmmo(Weapon.Type.LIGHT));
                // A tap with the empty gun dry-fires, as holding fire does, and switches.
                game.Run("touch 1 1400 500", "release 1");
                // dryFireFlashes is indexed by weapon type, so the LIGHT entry is the one that
                // must light up.
                Assert.True(Field<GameObject[]>(UIManager.Instance(), "dryFireFlashes")[(int)Weapon.Type.LIGHT].activeSelf);
                Assert.Equal(Weapon.Type.MELEE, Field<Weapon.WeaponDescriptor>(me, "currentWeaponDescriptor").type);
                // The HUD's weapon slot shows the weapon switched to, without the empty gun's ammo count.
                WeaponSlot slot = UnityEngine.Object.FindObjectOfType<WeaponSlot>();
                Assert.Same(Field<Weapon.WeaponDescriptor>(me, "currentWeaponDescriptor"), Field<Weapon.WeaponDescriptor>(slot, "currentDescriptor"));
                // The output of the screen command must not name WeaponSlot/Ammo once melee is in
                // hand.
                Assert.DoesNotContain("WeaponSlot/Ammo", game.Run("screen"));

                // GiveAmmo adds 18 light ammo, so TrySwitchGun can go back to the light gun.
                me.photonView.RPC("GiveAmmo", PhotonTargets.All, (int)Weapon.Type.LIGHT, 18, Vector3.zero, -1);
                me.TrySwitchGun();
                Assert.Equal(Weapon.Type.LIGHT, Field<Weapon.WeaponDescriptor>(me, "currentWeaponDescriptor").type);

                // A gun's ammo comes with its first take only: the first gun, dropped for a second one, brings none back.
                Arm(me, Weapon.Type.LIGHT);
                // Ammo is read after the second gun's pickup. Handing back the first pickup, which
                // was already taken once, must leave the count unchanged.
                int ammo = Field<int>(me, "lightAmmo");
                Arm(me, Weapon.Type.LIGHT, first);
                Assert.Equal(ammo, Field<int>(me, "lightAmmo"));
                // A melee weapon taken leaves a loaded gun in hand.
                Arm(me, Weapon.Type.MELEE);
                Assert.Equal(Weapon.Type.LIGHT, Field<Weapon.WeaponDescriptor>(me, "currentWeaponDescriptor").type);
            }
        }

        [Fact]
        public void ADeadPlayersGearDropsInItsCrateBesideItsHealthPack()
        {
            using (var game = TestGame.InMatch())
            {
                AIPlayer bot = Bots()[0];
                Place(bot, new Vector3(10f, 0f, 10f));
                Arm(bot, Weapon.Type.HEAVY);
                // The held heavy gun is found by the id the bot keeps for the heavy slot, and it
                // is hidden while carried. The crate and the health drop are looked up by the view
                // ids the bot holds before it dies.
                WeaponPickup gun = UnityEngine.Object.FindObjectsOfType<WeaponPickup>().Single(p => p.photonView.viewID == Field<int[]>(bot, "weaponPickupIds")[(int)Weapon.Type.HEAVY]);
                Assert.True(gun.IsHidden());
                CratePickup crate = PhotonView.Find(Field<int>(bot, "crateId")).GetComponent<CratePickup>();
                HealthPickup drop = PhotonView.Find(Field<int>(bot, "healthDropId")).GetComponent<HealthPickup>();

                // The position is taken before death. After Die and 0.1 seconds, the crate and
                // health drop are showing, the crate holds the heavy gun with only heavy ammo, and
                // it sits at the bot's x and z at ground height y 0.
                Vector3 where = bot.transform.position;
                bot.photonView.RPC("Die", PhotonTargets.All, Vector3.down, 0f);
                game.Run("wait 0.1");
                Assert.False(crate.IsHidden());
                Assert.False(drop.IsHidden());
                Assert.Contains(gun, crate.contents);
                Assert.True(crate.heavyAmmo && !crate.lightAmmo && !crate.mediumAmmo);
                Assert.True(Vector3.Distance(new Vector3(where.x, 0f, where.z), crate.transform.position) < 0.1f);
            }
        }
    }
}
