using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    // The HUD's loot slots (BuildHud adds them): the weapon slot and the armour slot, each showing what the player
    // carries and, while a pickup is in reach, that pickup with its better/worse/equal stat arrows and the button
    // that takes it (its icon, TakeWeapon or TakeArmor, takes the tap while shown). A tap plays the button's "Press"
    // state, whose end takes the pickup (SelectCompared...).
    public static partial class Levels
    {
        private static readonly Color[] RarityColors = { new Color(0.9f, 0.9f, 0.9f), new Color(0.5f, 0.5f, 1f), new Color(0.67f, 0.55f, 0.77f) };

        private static void BuildLootSlots(GameObject ui)
        {
            GameObject weapon = Build.Object("WeaponSlot", ui);
            Build.Add<WeaponSlot>(weapon, SlotFields(weapon, "weaponParentTransform", "comparisonGunParentTransform",
                ("damageStatImages", (object)StatImages(weapon, "Damage")), ("rateOfFireStatImages", StatImages(weapon, "RateOfFire")),
                ("ammoText", Build.Add<Text>(Build.Object("Ammo", weapon))), ("ammoText_plus", Build.Add<Text>(Build.Object("AmmoPlus", weapon)))));
            ComparisonButton<WeaponComparisonButton>(weapon, "SelectComparedWeapon", "TakeWeapon", b => b.OnPress);

            GameObject clothing = Build.Object("ClothingSlot", ui);
            Build.Add<ClothingSlot>(clothing, SlotFields(clothing, "clothingParentTransform", "comparisonClothingParentTransform",
                ("armorStatImages", (object)StatImages(clothing, "Armor")), ("speedStatImages", StatImages(clothing, "Speed"))));
            ComparisonButton<ClothingComparisonButton>(clothing, "SelectComparedClothing", "TakeArmor", b => b.OnPress);
        }

        // What both slots hold: the carried item's and the compared item's thumbnail, background and model parent, and the flash.
        private static (string, object)[] SlotFields(GameObject slot, string parent, string comparisonParent, params (string, object)[] more)
        {
            GameObject compared = Build.Object("Compared", slot);
            (string, object)[] fields =
            {
                ("selectedThumbnail", Build.Add<Image>(Build.Object("Thumbnail", slot))),
                ("backgroundImage", Build.Add<Image>(Build.Object("Background", slot, false))),
                (parent, Rect("Model", slot)),
                ("comparisonThumbnail", Build.Add<Image>(Build.Object("Thumbnail", compared))),
                ("comparisonBackgroundImage", Build.Add<Image>(Build.Object("Background", compared))),
                (comparisonParent, Rect("Model", compared)),
                ("rarityColors", RarityColors),
                ("flash", Build.Add<CanvasGroup>(Build.Object("Flash", slot))),
            };
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(fields, more));
        }

        private static RectTransform Rect(string name, GameObject parent)
        {
            return Build.Object(name, parent).AddComponent<RectTransform>();
        }

        // Better, worse and equal arrows of one stat.
        private static Image[] StatImages(GameObject slot, string stat)
        {
            GameObject parent = Build.Object(stat, slot);
            return new[] { Build.Add<Image>(Build.Object("Better", parent)), Build.Add<Image>(Build.Object("Worse", parent)), Build.Add<Image>(Build.Object("Equal", parent)) };
        }

        // The button shows while the slot compares ("Active") and hides otherwise; a press plays "Pressed", which takes the pickup.
        private static void ComparisonButton<T>(GameObject slot, string select, string take, System.Func<T, UnityEngine.Events.UnityAction> press) where T : Component
        {
            GameObject button = Build.Object("ComparisonButton", slot);
            GameObject icon = Build.Object(take, button);
            Build.Add<Image>(icon);
            GameObject fill = Build.Object("SelectionFill", button);
            Build.Add<Animator>(Build.Object("Radial", fill));
            RuntimeAnimatorController states = new RuntimeAnimatorController();
            states.State("Hidden", 0.1f).Event(0f, "Hide");
            states.State("Shown", 0.1f).Event(0f, "Show");
            states.State("Pressed", 0.5f, "Hidden").Event(0.5f, select);
            states.OnBool("Hidden", "Active", true, "Shown").OnBool("Shown", "Active", false, "Hidden").OnTrigger("Shown", "Press", "Pressed");
            Build.Add<Animator>(button).runtimeAnimatorController = states;
            Build.Add<Button>(icon).onClick.AddListener(press(Build.Add<T>(button, ("selectionFill", fill))));
        }
    }
}
