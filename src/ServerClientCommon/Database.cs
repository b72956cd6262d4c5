/*
 * Builds every game table once, when the type initialises, from short per-item seeds: PerLevel
 * scales a base value by LevelPercent, Accuracy adds two points a level above 1, and Costs derives
 * a price ladder. Static fields initialise in textual order, so LevelGates, LevelPercent and
 * UpgradeDurations must stay above the public tables whose builders read them, or those builders
 * would see null. Several entries hold the very same LevelGates and UpgradeDurations array
 * objects, so editing one entry's array edits all of them. The pure functions convert XP to levels
 * and energy capacity, trophies to leagues and seconds to gold for the rules in GameSession.
 */
using System;

namespace ServerClientCommon
{
    // The game's tables and rules, shared by the client and the server. Item tables are indexed by
    // 1-based IDs (entry 0 is the "none" placeholder); per-level arrays are indexed by level.
    public static class Database
    {
        public enum WeaponCat
        {
            Pistols,
            Rifles,
            Shotguns,
            Snipers,
            MachGuns,
            OthEquipt
        }

        /// <summary>
        /// Filled by Tower: each per-level array has six entries, index 0 (not owned) repeating
        /// level 1 and 1..5 the owned levels; Upgrade reads UpgradeCost, UpgradeDuration and
        /// MaxUpgradeRegionLevels at the level being reached.
        /// </summary>
        public class TowerData
        {
            public string Name;
            public int[] Healths;
            public int[] Damages;
            public int[] Accuracies;             // percent
            public int[] UpgradeCost;            // money, to reach the level; [1] buys the tower
            public int[] UpgradeDuration;        // seconds, to reach the level
            public int[] MaxUpgradeRegionLevels; // region that must be discovered to reach the level
        }

        /// <summary>
        /// Filled by Weapon; MaxUpgradeRegionLevels is LevelGates raised to UnlockRegionLevel, so a
        /// weapon unlocked by region 2 needs region 2 for every level.
        /// </summary>
        public class WeaponData
        {
            public string Name;
            public int SpriteNo;
            public WeaponCat Category;
            public int MinAmmoPerBuy;
            public int AmmoCost;                 // money per pack
            public int UnlockRegionLevel;
            public int[] UpgradeCost;            // money, to reach the level; [1] buys the weapon
            public int[] UpgradeDuration;
            public int[] MaxUpgradeRegionLevels;
            public string Prop1Name, Prop2Name, Prop3Name;
            public int[] Prop1, Prop2, Prop3;    // damage, fire rate (rounds a minute), accuracy (percent)
        }

        /// <summary>
        /// Written out entry by entry; the EqptUpgrade and EqptBuyAmmo rules charge these costs in
        /// gold, and Prop3 is an all-zero array where Prop3Name is empty.
        /// </summary>
        public class EquiptData
        {
            public string Name;
            public int SpriteNo;
            public int MinCountPerBuy;
            public int AmmoCost;                 // gold per pack
            public int UnlockRegionLevel;
            public int[] UpgradeCost;            // gold, to reach the level; 0 at [1] = free first purchase
            public int[] UpgradeDuration;
            public int[] MaxUpgradeRegionLevels;
            public string Prop1Name, Prop2Name, Prop3Name; // string.Empty = unused property
            public int[] Prop1, Prop2, Prop3;
        }

        /// <summary>
        /// Stat arrays have six entries, levels 0..5; cost and duration arrays have five and are
        /// read at the current level, so rank, weapon and kevlar each top out at 5 and the upgrade
        /// from level L costs UpCost[L].
        /// </summary>
        public class StrikerBotData
        {
            public string BotName;
            public int UnlockRegionLevel;
            public int[] MaxUpgradeRegionLevels; // shared by rank, weapon and kevlar levels
            public int[] WeaponID;               // weapon sprite by weapon level
            public int[] Healths;                // by kevlar level
            public int[] Attacks;                // by weapon level
            public int[] Accuracies;             // percent, by rank level
            public int[] Therapies;              // seconds of healing, by rank level
            public int[] UpCostR, UpCostW, UpCostK; // money, [level-1] = cost of the upgrade to level; UpCostR[0] buys the bot
            public int[] UpDurR, UpDurW, UpDurK;    // seconds, [level-1] = duration of the upgrade to level
        }

        /// <summary>
        /// TrophyToLeague takes the last entry whose MinTrophy is reached, so Leagues must stay
        /// sorted by MinTrophy.
        /// </summary>
        public class LeagueData
        {
            public string Name;
            public int Category;
            public int MinTrophy;
            public int PrizeMoney;
        }

        /// <summary>
        /// Arrays run over levels 0..6; ATMAmount reads Rate and Capacity at the current level, so
        /// level 0 earns nothing.
        /// </summary>
        public class ATMData
        {
            public int[] Rate;                   // money an hour
            public int[] Capacity;
            public int[] UpgradeCost;            // money
            public int[] UpgradeDuration;
            public int[] MaxUpgradeRegionLevels;
        }

        public class GoldPackData
        {
            public int GoldAmount;
        }

        public class ShieldData
        {
            public int GoldAmount;
            public int Duration;                 // seconds
        }

        #region Scalars
        /// <summary>
        /// Also the step of the energy clock: with capacity 5 an empty bar refills in 5 * 1200 =
        /// 6000 seconds.
        /// </summary>
        public const int EnergyRecharge = 1200;  // seconds per energy point
        public const int FillEnergyCost = 20;    // gold
        /// <summary>
        /// FinishAttack takes this share of the opponent's money, scaled by the battle percent:
        /// 10000 at 50% gives 1250.
        /// </summary>
        public const float LootPercent = 0.25f;
        public const int BattleTime = 180;       // seconds
        /// <summary>
        /// XPtoLevel stops here however much XP there is.
        /// </summary>
        public const int MaxLevel = 100;

        // a new account
        public const int StartMoney = 5000;
        public const int StartGold = 100;
        /// <summary>
        /// Weapon IDs, indices into Weapons, for the first and second weapon slot.
        /// </summary>
        public const byte StartWeaponSlot1 = 4, StartWeaponSlot2 = 1;
        #endregion Scalars

        #region Functions
        public static int EnergyCapacity(int xp)
        {
            // Five points plus one per ten levels, capped at 10: level 1 gives 5, level 30 gives
            // 8, level 50 and above 10.
            return Math.Min(10, 5 + XPtoLevel(xp) / 10);
        }

        // gold needed to finish a timer now: 1 gold for each started 5 minutes
        public static int TimeToGold(int seconds)
        {
            // A finished or overdue timer costs nothing.
            if (seconds <= 0)
                return 0;
            // Rounds up to whole 300-second blocks: 300 s gives 1, 301 s gives 2.
            return (seconds + 299) / 300;
        }

        public static int GoldToMoney(int gold)
        {
            // 200 gold gives 20000 money; the gold-to-money exchange uses this rate.
            return gold * 100;
        }

        // XP needed to reach a level
        public static int LevelToXP(int level)
        {
            // Level 1 needs 0 XP, level 2 100, level 3 300, level 10 4500; the gap between
            // consecutive levels grows by 100 each level.
            return 50 * level * (level - 1);
        }

        public static int XPtoLevel(int xp)
        {
            int level = 1;
            // Linear scan to the highest level whose threshold is met: 250 XP gives level 2, since
            // level 3 needs 300; negative XP stays at level 1.
            while (level < MaxLevel && LevelToXP(level + 1) <= xp)
                level++;
            return level;
        }

        public static int PlayerHealth(int level)
        {
            // Five points a level above 1: level 11 gives 150.
            return 100 + 5 * (level - 1);
        }

        public static int TrophyToLeague(int trophy)
        {
            int league = 0;
            // Leagues[0] has MinTrophy 0, so the scan starts there: 600 trophies stops at index 2
            // (500), and negative counts give 0.
            while (league + 1 < Leagues.Length && Leagues[league + 1].MinTrophy <= trophy)
                league++;
            return league;
        }
        #endregion Functions

        #region Tables
        /// <summary>
        /// Region that must be Ready to reach each level: levels 4 and 5 need region 2. Towers and
        /// two equipment entries hold this same array object.
        /// </summary>
        private static readonly int[] LevelGates = { 1, 1, 1, 1, 2, 2 };
        /// <summary>
        /// Level 0 (not owned) and level 1 use the base value; level 5 reaches 175%.
        /// </summary>
        private static readonly int[] LevelPercent = { 100, 100, 115, 130, 150, 175 };
        /// <summary>
        /// Seconds to reach each level; reaching level 1, the purchase, takes no time. Towers and
        /// equipment hold this same array object.
        /// </summary>
        private static readonly int[] UpgradeDurations = { 0, 0, 3600, 4 * 3600, 12 * 3600, 24 * 3600 };

        /// <summary>
        /// Entry 0 keeps null arrays, so the rules may only index IDs 1..5; builder arguments are
        /// name, health, damage, accuracy and price.
        /// </summary>
        public static readonly TowerData[] Towers =
        {
            new TowerData { Name = string.Empty },
            Tower("تفنگدار", 200, 12, 60, 1000),
            Tower("شاتگان", 260, 25, 45, 1500),
            Tower("کلت", 150, 9, 70, 500),
            Tower("تک تیرانداز", 140, 45, 85, 2500),
            Tower("مسلسل", 320, 8, 50, 4000)
        };

        /// <summary>
        /// Arguments: ID, name, category, unlock region, rounds per pack, pack cost, price, damage,
        /// fire rate, accuracy. The ID becomes SpriteNo and matches the entry's position; price 0
        /// makes the purchase free, while Costs still charges 2000, 4000, 8000 and 16000 for levels
        /// 2 to 5.
        /// </summary>
        public static readonly WeaponData[] Weapons =
        {
            new WeaponData { Name = string.Empty },
            Weapon(1, "Colt M1911", WeaponCat.Pistols, 1, 14, 100, 0, 25, 300, 70),
            Weapon(2, "Glock 18", WeaponCat.Pistols, 1, 34, 150, 3000, 20, 600, 65),
            Weapon(3, "Desert Eagle", WeaponCat.Pistols, 2, 14, 250, 9000, 45, 200, 75),
            Weapon(4, "AK-47", WeaponCat.Rifles, 1, 60, 200, 0, 30, 600, 60),
            Weapon(5, "M4A1", WeaponCat.Rifles, 1, 60, 250, 8000, 28, 750, 70),
            Weapon(6, "G3", WeaponCat.Rifles, 2, 40, 300, 20000, 38, 550, 72),
            Weapon(7, "Remington 870", WeaponCat.Shotguns, 1, 16, 200, 5000, 80, 60, 40),
            Weapon(8, "SPAS-12", WeaponCat.Shotguns, 1, 16, 250, 12000, 90, 80, 40),
            Weapon(9, "AA-12", WeaponCat.Shotguns, 2, 32, 350, 30000, 70, 300, 35),
            Weapon(10, "Dragunov", WeaponCat.Snipers, 1, 10, 250, 10000, 90, 60, 86),
            Weapon(11, "M24", WeaponCat.Snipers, 1, 10, 300, 18000, 110, 40, 90),
            Weapon(12, "Barrett M82", WeaponCat.Snipers, 2, 10, 400, 40000, 150, 50, 88),
            Weapon(13, "PKM", WeaponCat.MachGuns, 1, 100, 300, 15000, 30, 700, 50),
            Weapon(14, "M249", WeaponCat.MachGuns, 1, 100, 350, 25000, 28, 850, 55),
            Weapon(15, "Minigun", WeaponCat.MachGuns, 2, 200, 500, 50000, 25, 2000, 40)
        };

        /// <summary>
        /// Entry 1 is the Kevlar whose recharge the EqptChrgKvlr rule prices through Prop3;
        /// UpgradeCost 0 at level 1 makes the first level free, except for the last entry at 20
        /// gold.
        /// </summary>
        public static readonly EquiptData[] Equipments =
        {
            new EquiptData { Name = string.Empty },
            new EquiptData
            {
                Name = "Kevlar", SpriteNo = 1, MinCountPerBuy = 1, AmmoCost = 0, UnlockRegionLevel = 1,
                UpgradeCost = new int[] { 0, 0, 30, 80, 200, 500 },
                UpgradeDuration = UpgradeDurations,
                MaxUpgradeRegionLevels = LevelGates,
                Prop1Name = "زره", Prop2Name = "حداکثر زره", Prop3Name = "هزینه شارژ",
                Prop1 = new int[] { 50, 50, 75, 100, 130, 160 },  // armour, shown as the charged part of Prop2
                Prop2 = new int[] { 50, 50, 75, 100, 130, 160 },  // armour at 100%
                Prop3 = new int[] { 10, 10, 15, 20, 25, 30 }      // cost of a full recharge
            },
            new EquiptData
            {
                Name = "Frag Grenade", SpriteNo = 2, MinCountPerBuy = 2, AmmoCost = 5, UnlockRegionLevel = 1,
                UpgradeCost = new int[] { 0, 0, 40, 100, 250, 600 },
                UpgradeDuration = UpgradeDurations,
                MaxUpgradeRegionLevels = LevelGates,
                Prop1Name = "قدرت", Prop2Name = "شعاع انفجار", Prop3Name = string.Empty,
                Prop1 = new int[] { 150, 150, 180, 220, 270, 330 }, // damage
                Prop2 = new int[] { 5, 5, 6, 7, 8, 9 },             // radius
                Prop3 = new int[6]
            },
            new EquiptData
            {
                Name = "Smoke Grenade", SpriteNo = 3, MinCountPerBuy = 2, AmmoCost = 3, UnlockRegionLevel = 2,
                UpgradeCost = new int[] { 0, 20, 40, 100, 250, 600 },
                UpgradeDuration = UpgradeDurations,
                MaxUpgradeRegionLevels = new int[] { 2, 2, 2, 2, 2, 2 },
                Prop1Name = "مدت", Prop2Name = "شعاع", Prop3Name = string.Empty,
                Prop1 = new int[] { 8, 8, 10, 12, 15, 18 },         // seconds
                Prop2 = new int[] { 6, 6, 7, 8, 9, 10 },            // radius
                Prop3 = new int[6]
            }
        };

        /// <summary>
        /// Arguments: name, unlock region, weapon sprite per weapon level, strength. Strength 1
        /// gives health 200, attack 12 and accuracy 55 at level 1, and the purchase costs 1000 *
        /// strength.
        /// </summary>
        public static readonly StrikerBotData[] StrikerBots =
        {
            new StrikerBotData { BotName = string.Empty },
            Striker("تکاور", 1, new int[] { 4, 4, 5, 5, 6, 6 }, 1),
            Striker("چریک", 1, new int[] { 7, 7, 8, 8, 9, 9 }, 2),
            Striker("عربی", 2, new int[] { 13, 13, 14, 14, 15, 15 }, 3)
        };

        /// <summary>
        /// The league prize is paid after a three-star multiplayer win, by the league reached after
        /// that battle's trophy change.
        /// </summary>
        public static readonly LeagueData[] Leagues =
        {
            new LeagueData { Name = "بدون رده", Category = 0, MinTrophy = 0, PrizeMoney = 0 },
            new LeagueData { Name = "برنز", Category = 1, MinTrophy = 200, PrizeMoney = 2000 },
            new LeagueData { Name = "نقره", Category = 2, MinTrophy = 500, PrizeMoney = 5000 },
            new LeagueData { Name = "طلا", Category = 3, MinTrophy = 900, PrizeMoney = 10000 },
            new LeagueData { Name = "کریستال", Category = 4, MinTrophy = 1400, PrizeMoney = 20000 },
            new LeagueData { Name = "استاد", Category = 5, MinTrophy = 2000, PrizeMoney = 40000 },
            new LeagueData { Name = "قهرمان", Category = 6, MinTrophy = 2800, PrizeMoney = 80000 },
            new LeagueData { Name = "افسانه", Category = 7, MinTrophy = 3800, PrizeMoney = 150000 }
        };

        /// <summary>
        /// Level 1 costs nothing and is instant; level 2 earns 200 an hour up to 2500, filling in
        /// 12.5 hours.
        /// </summary>
        public static readonly ATMData ATM = new ATMData
        {
            Rate = new int[] { 0, 100, 200, 350, 500, 750, 1000 },
            Capacity = new int[] { 0, 1000, 2500, 5000, 10000, 20000, 40000 },
            UpgradeCost = new int[] { 0, 0, 2000, 8000, 25000, 75000, 200000 },
            UpgradeDuration = new int[] { 0, 0, 1800, 2 * 3600, 8 * 3600, 24 * 3600, 48 * 3600 },
            MaxUpgradeRegionLevels = new int[] { 1, 1, 1, 1, 2, 2, 2 }
        };

        // market packs 1..7 (the shop shows 1..5)
        public static readonly GoldPackData[] BuyGoldItems =
        {
            new GoldPackData(),
            new GoldPackData { GoldAmount = 80 },
            new GoldPackData { GoldAmount = 500 },
            new GoldPackData { GoldAmount = 1200 },
            new GoldPackData { GoldAmount = 2500 },
            new GoldPackData { GoldAmount = 6500 },
            new GoldPackData { GoldAmount = 14000 },
            new GoldPackData { GoldAmount = 30000 }
        };

        // 1 day, 2 days, 1 week
        public static readonly ShieldData[] BuyShieldItems =
        {
            new ShieldData(),
            new ShieldData { GoldAmount = 100, Duration = 24 * 3600 },
            new ShieldData { GoldAmount = 150, Duration = 2 * 24 * 3600 },
            new ShieldData { GoldAmount = 500, Duration = 7 * 24 * 3600 }
        };

        // gold offered for exchange; GoldToMoney gives the money received
        public static readonly int[] ExGold2MoneyItems = { 0, 20, 200, 2000 };

        // by region ID 1..5
        public static class Regiondata
        {
            /// <summary>
            /// Indexed by region ID 1..5 with an empty entry 0, like every array in Regiondata.
            /// </summary>
            public static readonly string[] LevelNames = { string.Empty, "پادگان", "روستا", "کارخانه", "فرودگاه", "بندر" };
            public static readonly string[] Adv1 = { string.Empty, "پوشش فراوان", "دید باز", "سنگرهای محکم", "فضای باز", "انبارهای زیاد" };
            public static readonly string[] Adv2 = { string.Empty, "راه های کوتاه", "خانه های زیاد", "راهروهای تنگ", "برج مراقبت", "اسکله های طولانی" };
            public static readonly string[] Adv3 = { string.Empty, "نزدیک به شهر", "پنهان در کوه", "دیوارهای بلند", "آشیانه های بزرگ", "کشتی های پهلو گرفته" };
            public static readonly string[] Disadv1 = { string.Empty, "دیوار کوتاه", "کوچه های باریک", "تاریکی", "پوشش کم", "مه دریا" };
            public static readonly string[] Disadv2 = { string.Empty, "ورودی های زیاد", "ارتفاع کم", "سر و صدا", "باند طولانی", "زمین لغزنده" };
            public static readonly string[] Disadv3 = { string.Empty, "فضای کم", "راه دسترسی سخت", "خطر آتش", "دید از آسمان", "راه فرار زیاد" };
            /// <summary>
            /// Region 1 costs nothing and takes no time; discovering region 2 costs 50000 money and
            /// 24 hours.
            /// </summary>
            public static readonly int[] DiscoveryCost = { 0, 0, 50000, 250000, 1000000, 3000000 };
            public static readonly int[] DiscoveryDuration = { 0, 0, 24 * 3600, 2 * 24 * 3600, 4 * 24 * 3600, 7 * 24 * 3600 };
            /// <summary>
            /// Default points on the 0..10000 grid of ClientBuildingPos: region 1 puts the bomb at
            /// (2500, 0, 5000) and the safe at (7500, 0, 5000).
            /// </summary>
            public static readonly short[] DefaultBombX = { 0, 2500, 3000, 2500, 3000, 2500 };
            public static readonly short[] DefaultBombY = { 0, 0, 0, 0, 0, 0 };
            public static readonly short[] DefaultBombZ = { 0, 5000, 6000, 5000, 6000, 5000 };
            public static readonly short[] DefaultSafeX = { 0, 7500, 7000, 7500, 7000, 7500 };
            public static readonly short[] DefaultSafeY = { 0, 0, 0, 0, 0, 0 };
            public static readonly short[] DefaultSafeZ = { 0, 5000, 4000, 5000, 4000, 5000 };
        }

        // by mission number 1..5; MissionLoots is the money the mission's loot gives
        public static class SinglePlayerMissions
        {
            public static readonly string[] MissionNames = { string.Empty, "کمین", "نجات گروگان", "انبار مهمات", "پایگاه مرزی", "مقر فرماندهی" };
            /// <summary>
            /// FinishAttack pays MissionLoots[mission] * percent / 100 until a three-star run:
            /// mission 2 at 66% gives 1320.
            /// </summary>
            public static readonly int[] MissionLoots = { 0, 1000, 2000, 3500, 5000, 8000 };
        }
        #endregion Tables

        #region Table builders
        // level 0 (not owned) shows the values of level 1
        private static int[] PerLevel(int value)
        {
            // Integer division truncates: 12 becomes 12, 12, 13, 15, 18, 21.
            int[] values = new int[LevelPercent.Length];
            for (int i = 0; i < values.Length; i++)
                values[i] = value * LevelPercent[i] / 100;
            return values;
        }

        private static int[] Accuracy(int percent)
        {
            int[] values = new int[LevelPercent.Length];
            for (int i = 0; i < values.Length; i++)
                values[i] = percent + 2 * Math.Max(0, i - 1);
            return values;
        }

        private static int[] Costs(int price)
        {
            // Price 1000 gives 0, 1000, 4000, 8000, 16000, 32000; price 0 makes the purchase free
            // while later levels still cost from 2000.
            return new int[] { 0, price, (price + 1000) * 2, (price + 1000) * 4, (price + 1000) * 8, (price + 1000) * 16 };
        }

        private static TowerData Tower(string name, int health, int damage, int accuracy, int price)
        {
            // UpgradeDuration and MaxUpgradeRegionLevels are the shared arrays; the stat arrays
            // are new for each tower.
            return new TowerData
            {
                Name = name, Healths = PerLevel(health), Damages = PerLevel(damage), Accuracies = Accuracy(accuracy),
                UpgradeCost = Costs(price), UpgradeDuration = UpgradeDurations, MaxUpgradeRegionLevels = LevelGates
            };
        }

        private static WeaponData Weapon(int id, string name, WeaponCat category, int unlockRegion, int minAmmoPerBuy, int ammoCost, int price,
            int damage, int fireRate, int accuracy)
        {
            int[] gates = new int[LevelGates.Length];
            // Each weapon gets its own gate array, so raising gates for one weapon leaves
            // LevelGates unchanged.
            for (int i = 0; i < gates.Length; i++)
                gates[i] = Math.Max(unlockRegion, LevelGates[i]);
            return new WeaponData
            {
                Name = name, SpriteNo = id, Category = category,
                MinAmmoPerBuy = minAmmoPerBuy, AmmoCost = ammoCost, UnlockRegionLevel = unlockRegion,
                UpgradeCost = Costs(price), UpgradeDuration = UpgradeDurations, MaxUpgradeRegionLevels = gates,
                Prop1Name = "قدرت", Prop2Name = "سرعت شلیک", Prop3Name = "دقت",
                Prop1 = PerLevel(damage), Prop2 = PerLevel(fireRate), Prop3 = Accuracy(accuracy)
            };
        }

        private static StrikerBotData Striker(string name, int unlockRegion, int[] weaponIDs, int strength)
        {
            // Only the rank purchase scales with strength and takes 60 seconds; later rank costs
            // and all weapon and kevlar costs and durations are the same for every bot.
            return new StrikerBotData
            {
                BotName = name, UnlockRegionLevel = unlockRegion, WeaponID = weaponIDs,
                MaxUpgradeRegionLevels = new int[] { unlockRegion, unlockRegion, unlockRegion, unlockRegion, 2, 2 },
                Healths = PerLevel(150 + 50 * strength), Attacks = PerLevel(8 + 4 * strength), Accuracies = Accuracy(50 + 5 * strength),
                Therapies = new int[] { 300, 300, 600, 1200, 2400, 3600 },
                UpCostR = new int[] { 1000 * strength, 3000, 8000, 20000, 50000 },
                UpCostW = new int[] { 1500, 4000, 10000, 25000, 60000 },
                UpCostK = new int[] { 1500, 4000, 10000, 25000, 60000 },
                UpDurR = new int[] { 60, 3600, 4 * 3600, 12 * 3600, 24 * 3600 },
                UpDurW = new int[] { 1800, 3600, 4 * 3600, 12 * 3600, 24 * 3600 },
                UpDurK = new int[] { 1800, 3600, 4 * 3600, 12 * 3600, 24 * 3600 }
            };
        }
        #endregion Table builders
    }
}
