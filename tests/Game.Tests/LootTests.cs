/*
 * Drives whole matches through TestGame to check looting, crates, ammo piles and dinosaur riding,
 * from the local player's point of view. The static helpers place a pickup beside the player, walk
 * the player onto it with scripted touch input, and read private state by name through Build.Get.
 * The tests then check the comparison slots, the stored descriptors, the ammo counters and the
 * mission progress. Each test opens its own match in a using block, so state from one does not
 * carry into the next, with one exception: the blacklist test changes a shared settings object and
 * restores it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class LootTests
    {
        static NetworkedPlayer Me
        {
            get { return NetworkedPlayer.myPlayer; }
        }

        // Lays a pickup 3 units to the right of the local player.
        static T Beside<T>(T pickup) where T : WorldPickup
        {
            pickup.Drop(Me.transform.position + Vector3.right * 3f, Quaternion.identity);
            return pickup;
        }

        // The local player walks right for half a second (into what lies beside it) and stops.
        static void WalkRight(TestGame game)
        {
            game.Run("touch 0 240 240", "drag 0 340 240", "wait 0.5", "release 0", "wait 0.1");
        }

        static int Ammo(Weapon.Type type)
        {
            // The member name is built from the type, so Weapon.Type.MEDIUM reads "mediumAmmo" and
            // LIGHT reads "lightAmmo"; a type with no matching member cannot be read this way.
            return Build.Get<int>(Me, type.ToString().ToLower() + "Ammo");
        }

        // Replaces the three missions with started ones of these goals and returns them.
        static MissionsManager.Mission[] Missions(params MissionGoal[] goals)
        {
            MissionsManager.Mission[] missions = Build.Get<MissionsManager.Mission[]>(MissionsManager.Instance(), "activeMissions");
            // Only the first goals.Length entries are replaced, so the caller may pass at most as
            // many goals as the array holds; the later goalProgress asserts read these Mission
            // objects.
            for (int i = 0; i < goals.Length; i++)
            {
                missions[i] = new MissionsManager.Mission(i, goals[i], MissionScope.GLOBAL, 5) { started = true };
            }
            return missions;
        }

        static bool[] Arrows(Component slot, string stat)
        {
            // Each stat holds an array of arrow images, and this turns it into their enabled flags
            // in order, so [true, false, false] means only the first arrow is lit.
            return Build.Get<Image[]>(slot, stat).Select(i => i.enabled).ToArray();
        }

        [Fact]
        public void J13_WalkingOntoLootComparesItAndTheButtonTakesItWhileBotsLootToo()
        {
            using (var game = TestGame.InMatch())
            {
                MissionsManager.Mission[] missions = Missions(MissionGoal.EQUIP_SHOTGUN, MissionGoal.EQUIP_CHEST, MissionGoal.HEALS);
                WeaponSlot weaponSlot = Object.FindObjectOfType<WeaponSlot>();
                WeaponPickup gun = Beside(WeaponPickup.CreateRandom(Rarity.RARE, Weapon.Type.MEDIUM));
                // Compared once before its weapon is known (no descriptor yet), it still shows when walked onto.
                Weapon.WeaponDescriptor descriptor = gun.gunDescriptor;
                // SetComparison runs while the descriptor is null, and the descriptor is put back
                // before the walk, so the comparison made on contact sees a known weapon.
                gun.gunDescriptor = null;
                weaponSlot.SetComparison(gun);
                gun.gunDescriptor = descriptor;
                WalkRight(game);
                Assert.Same(gun, weaponSlot.currentComparisonPickup);
                // Only the first damage arrow is lit for this rare medium gun against what the
                // player holds.
                Assert.Equal(new[] { true, false, false }, Arrows(weaponSlot, "damageStatImages"));
                // GetComponentsInChildren is called with true so inactive images are found too;
                // the first one must be active for the take button to count as offered.
                Assert.True(Object.FindObjectOfType<WeaponComparisonButton>().GetComponentsInChildren<Image>(true)[0].gameObject.activeSelf);

                game.Run("press TakeWeapon", "wait 1");
                Assert.True(gun.IsHidden());
                // The taken gun's descriptor becomes the player's third weapon entry, and the
                // medium ammo counter is set to that gun's capacity.
                Assert.Same(gun.gunDescriptor, Me.GunDescriptors()[2]);
                Assert.Equal(gun.gunDescriptor.capacity, Ammo(Weapon.Type.MEDIUM));
                // Taking the weapon clears the comparison, so the slot no longer points at the
                // hidden pickup.
                Assert.Null(weaponSlot.currentComparisonPickup);
                Assert.Equal(1, missions[0].goalProgress);

                // Armour: compared with nothing worn, then worn.
                ClothingSlot clothingSlot = Object.FindObjectOfType<ClothingSlot>();
                ClothingPickup vest = Beside(ClothingPickup.CreateRandom(Rarity.COMMON, Clothing.Type.BODY_ARMOR));
                WalkRight(game);
                Assert.Same(vest, clothingSlot.currentComparisonPickup);
                // With nothing worn, the first armour arrow is lit exactly when the vest has a
                // positive armour stat, so a zero-armour vest expects an unlit arrow.
                Assert.Equal(vest.descriptor.armorStat > 0f, Arrows(clothingSlot, "armorStatImages")[0]);
                game.Run("press TakeArmor", "wait 1");
                Assert.True(vest.IsHidden());
                // Body armour lands in the second clothing entry, and the second mission's
                // progress counts the take.
                Assert.Same(vest.descriptor, Me.ClothingDescriptors()[1]);
                Assert.Equal(1, missions[1].goalProgress);

                // Ammo and health are taken on contact.
                int light = Ammo(Weapon.Type.LIGHT);
                AmmoPickup ammo = Beside(AmmoPickup.Create(Weapon.Type.LIGHT, false));
                WalkRight(game);
                // Contact adds exactly the pile's amount, for example 30 light rounds before and
                // 18 in the pile gives 48.
                Assert.Equal(light + ammo.amount, Ammo(Weapon.Type.LIGHT));
                Assert.True(ammo.IsHidden());
                HealthPickup health = Beside(HealthPickup.Create());
                WalkRight(game);
                Assert.True(health.IsHidden());
                // The health pickup advances the third mission, which was started with the HEALS
                // goal.
                Assert.Equal(1, missions[2].goalProgress);

                game.Run("wait 20");
                // After twenty seconds of play at least one bot must hold a non-melee weapon;
                // empty weapon entries are skipped by the null check.
                Assert.Contains(Object.FindObjectsOfType<AIPlayer>(), b => b.GunDescriptors().Any(d => d != null && d.type != Weapon.Type.MELEE));
            }
        }

        // Standing on a vest after brushing a helmet 2 units further: the helmet leaves, the vest's button stays.
        [Fact]
        public void WhenOneOfTwoPickupsInReachLeavesTheOtherStaysCompared()
        {
            using (var game = TestGame.InMatch())
            {
                ClothingSlot clothingSlot = Object.FindObjectOfType<ClothingSlot>();
                ClothingPickup vest = Beside(ClothingPickup.CreateRandom(Rarity.COMMON, Clothing.Type.BODY_ARMOR));
                ClothingPickup helmet = ClothingPickup.CreateRandom(Rarity.COMMON, Clothing.Type.HEAD_ARMOR);
                // The helmet lies 2 units past the vest, so two walks right carry the player over
                // the vest and onto the helmet.
                helmet.Drop(vest.transform.position + Vector3.right * 2f, Quaternion.identity);
                WalkRight(game);
                WalkRight(game);
                Assert.Same(helmet, clothingSlot.currentComparisonPickup);
                // This drag goes 100 pixels left where WalkRight goes 100 right, taking the player
                // back from the helmet to the vest.
                game.Run("touch 0 240 240", "drag 0 140 240", "wait 0.5", "release 0", "wait 0.1");
                Assert.Same(vest, clothingSlot.currentComparisonPickup);
                game.Run("press TakeArmor", "wait 1");
                Assert.True(vest.IsHidden());
            }
        }

        [Fact]
        public void ACrateHandsOutEachKindOfAmmoOnce()
        {
            using (var game = TestGame.InMatch())
            {
                CratePickup crate = CratePickup.Create();
                // The three flags set the light, medium and heavy ammo on the crate, so this crate
                // carries light and heavy but no medium.
                crate.photonView.RPC("SetAmmo", PhotonTargets.All, true, false, true);
                Beside(crate);
                int[] before = { Ammo(Weapon.Type.LIGHT), Ammo(Weapon.Type.MEDIUM), Ammo(Weapon.Type.HEAVY) };
                WalkRight(game);
                // The crate gives 18 light and 5 heavy rounds and leaves medium alone; the flags
                // it gave are cleared afterwards.
                Assert.Equal(new[] { before[0] + 18, before[1], before[2] + 5 }, new[] { Ammo(Weapon.Type.LIGHT), Ammo(Weapon.Type.MEDIUM), Ammo(Weapon.Type.HEAVY) });
                Assert.False(crate.lightAmmo || crate.heavyAmmo);

                // Walking away for a second and then back onto the crate gives no more light ammo,
                // because the flag is already spent.
                game.Run("touch 0 240 240", "drag 0 140 240", "wait 1", "release 0");
                WalkRight(game);
                Assert.Equal(before[0] + 18, Ammo(Weapon.Type.LIGHT));
            }
        }

        [Theory]
        [InlineData(Weapon.Type.LIGHT, 18)]
        [InlineData(Weapon.Type.MEDIUM, 8)]
        [InlineData(Weapon.Type.HEAVY, 5)]
        public void AnAmmoPileGivesItsRoundsOnce(Weapon.Type type, int amount)
        {
            using (var game = TestGame.InMatch())
            {
                int before = Ammo(type);
                // The pile is picked up twice under the same view ID, yet the counter rises only
                // once; for example HEAVY goes from 0 to 5, not 10.
                AmmoPickup pile = AmmoPickup.Create(type, false);
                pile.PickUp(Me.photonView.viewID);
                pile.PickUp(Me.photonView.viewID);
                Assert.Equal(before + amount, Ammo(type));
            }
        }

        [Fact]
        public void ATakenPickupCanOnlyBeTakenAgainOutOfACrate()
        {
            using (var game = TestGame.InMatch())
            {
                WeaponPickup gun = WeaponPickup.CreateRandom(Rarity.COMMON, Weapon.Type.HEAVY);
                // The first PickUp adds the gun's ammo; the heavy count is read after it, so a
                // second PickUp must leave it unchanged.
                gun.PickUp(Me.photonView.viewID);
                int heavy = Ammo(Weapon.Type.HEAVY);
                gun.PickUp(Me.photonView.viewID);
                Assert.Equal(heavy, Ammo(Weapon.Type.HEAVY));

                CratePickup crate = CratePickup.Create();
                // After the gun is put into a crate, PickUp takes it back out: the crate empties
                // and the gun's crateId drops to -1, still without adding ammo.
                crate.AddPickup(gun.photonView.viewID);
                gun.PickUp(Me.photonView.viewID);
                Assert.Equal(heavy, Ammo(Weapon.Type.HEAVY));
                Assert.Empty(crate.contents);
                Assert.Equal(-1, gun.crateId);
            }
        }

        [Fact]
        public void RandomLootRespectsTheBlacklistAndAnyMeansOneOfTheArmourKinds()
        {
            using (var game = TestGame.InMatch())
            {
                // Passing COUNT for both rarity and type asks for any rarity and any armour kind,
                // and the result must be one of the four kinds listed.
                ClothingPickup any = ClothingPickup.CreateRandom(Rarity.COUNT, Clothing.Type.COUNT);
                Assert.Contains(any.descriptor.type, new[] { Clothing.Type.SHOES, Clothing.Type.LEG_ARMOR, Clothing.Type.HEAD_ARMOR, Clothing.Type.BODY_ARMOR });

                ServerSideSettings settings = ServerSideSettings.CurrentSettings();
                string[] blacklist = settings.itemBlacklist;
                // Every clothing and weapon id is blacklisted, so random creation has nothing left
                // to pick and must return null.
                settings.itemBlacklist = PrefabFactory.Instance.clothingEntries.Concat(PrefabFactory.Instance.weaponEntries).Select(e => e.id).ToArray();
                try
                {
                    Assert.Null(ClothingPickup.CreateRandom(Rarity.RARE, Clothing.Type.SHOES));
                    Assert.Null(WeaponPickup.CreateRandom(Rarity.RARE));
                }
                finally
                {
                    // The original blacklist is put back even when an assert throws, because the
                    // settings object outlives this match.
                    settings.itemBlacklist = blacklist;
                }
            }
        }


        static bool Shown(string button)
        {
            // Looks up the named button object on UIManager and reports whether it is active, so a
            // button that is absent from that object cannot be read.
            return Build.Get<GameObject>(UIManager.Instance(), button).activeSelf;
        }

        [Fact]
        public void J14_ADinoInReachOffersARideTheButtonsMountAndDismountAndItIsRiddenUntilSpent()
        {
            using (var game = TestGame.InMatch())
            {
                WorldDinosaur raptor = WorldDinosaur.Create(E_DINO_TYPE.RAPTOR);
                // The raptor is dropped with its prefab's starting health, 3 units right of the
                // player where WalkRight reaches it.
                raptor.Drop(Me.transform.position + Vector3.right * 3f, Quaternion.identity, raptor.basePrefab.startingHealth);
                Assert.False(Shown("rideButton"));
                WalkRight(game);
                Assert.False(Me.IsOnDino());
                Assert.True(Shown("rideButton"));
                game.Run("press RideButton");
                Assert.Same(raptor, Me.currentDino);
                // Mounting the raptor sets the player's navigation group to SMALL, and after a
                // second the world raptor is hidden while it is ridden.
                Assert.Equal(E_NAV_GROUP.SMALL, Me.navGroup);
                game.Run("wait 1");
                Assert.True(raptor.IsHidden());
                Assert.Equal(new[] { false, true }, new[] { Shown("rideButton"), Shown("dismountButton") });

                Vector3 from = Me.transform.position;
                // Dragging up the screen moves the rider forward, which must carry it more than 2
                // units along z in one second.
                game.Run("touch 0 240 240", "drag 0 240 340", "wait 1", "release 0");
                Assert.True(Me.transform.position.z > from.z + 2f);

                // Getting off puts the dino down where the rider stands, offered again.
                game.Run("press DismountButton", "wait 1");
                Assert.False(Me.IsOnDino());
                Assert.False(raptor.IsHidden());
                Assert.Equal(new[] { true, false }, new[] { Shown("rideButton"), Shown("dismountButton") });
                game.Run("press RideButton", "wait 1");
                Assert.Same(raptor, Me.currentDino);

                // Hits wear the dino down first; when it is spent the rider is put down where it is.
                int shooter = Object.FindObjectOfType<AIPlayer>().photonView.viewID;
                for (int i = 0; i < 2; i++)
                {
                    // Two hits of 1 damage each land on the rider; the raptor takes them, so the
                    // player's health must still be exactly 1 afterwards.
                    Me.photonView.RPC("HitCheck", PhotonTargets.All, 1f, Vector3.zero, Vector3.forward, shooter, shooter, Weapon.Effect.NONE);
                }
                game.Run("wait 0.1");
                Assert.False(Me.IsOnDino());
                Assert.Equal(1f, Me.health);
                Assert.True(raptor.IsHidden());
                // The spent raptor is placed at the rider's x and z on the ground, y 0, and stays
                // hidden.
                Assert.Equal(new Vector3(Me.transform.position.x, 0f, Me.transform.position.z), raptor.transform.position);
            }
        }

        [Fact]
        public void BotsRideDinosAndLootAreasSpawnNoneBeyondTheLimit()
        {
            using (var game = TestGame.InMatch())
            {
                // An unarmed bot that wants a dino goes for one in reach and mounts it.
                foreach (AIPlayer bot in Object.FindObjectsOfType<AIPlayer>())
                {
                    // Each bot gets a raptor 4 units ahead of it, with 1 health.
                    WorldDinosaur.Create(E_DINO_TYPE.RAPTOR).Drop(bot.transform.position + Vector3.forward * 4f, Quaternion.identity, 1f);
                }
                // The loop waits up to 30 seconds and stops as soon as any bot is riding; First
                // then throws if none mounted in that time.
                for (int i = 0; i < 30 && !Object.FindObjectsOfType<AIPlayer>().Any(b => b.IsOnDino()); i++)
                {
                    game.Run("wait 1");
                }
                AIPlayer rider = Object.FindObjectsOfType<AIPlayer>().First(b => b.IsOnDino());
                Assert.True(rider.currentDino.IsHidden());

                // Area 1 reaches only small ground: with all eight raptors out, its rolls give loot, never a ninth.
                while (Object.FindObjectsOfType<WorldDinosaur>().Count(d => d.dinoType == E_DINO_TYPE.RAPTOR) < 8)
                {
                    WorldDinosaur.Create(E_DINO_TYPE.RAPTOR).Drop(Vector3.forward * 20f, Quaternion.identity, 1f);
                }
                // With eight raptors out, a spawn request for area 1's ground type yields NONE.
                Assert.Equal(E_DINO_TYPE.NONE, WorldDinosaur.GetDinosaurTypeForSpawn(true, false, false));
                int dinos = Object.FindObjectsOfType<WorldDinosaur>().Length;
                int loot = Object.FindObjectsOfType<WorldPickup>().Length;
                for (int i = 0; i < 40; i++)
                {
                    // Forty weapon rolls in area 1 must add at least forty pickups and no
                    // dinosaurs.
                    Arena.Current().lootAreas[1].SpawnLoot(LootArea.LootType.WEAPONS);
                }
                Assert.Equal(dinos, Object.FindObjectsOfType<WorldDinosaur>().Length);
                Assert.True(Object.FindObjectsOfType<WorldPickup>().Length >= loot + 40);
            }
        }
    }
}
