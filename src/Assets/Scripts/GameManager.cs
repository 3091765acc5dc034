/*
 * Runs a board game in which a ball is steered by two torque-driven paddles while three enemies
 * circle the centre, with a treasure, a bomb, two shops and auto-played battles around them.
 * FixedUpdate turns the paddles, moves the orbits and advances the play clock `time`. A Bleed tick
 * every 0.1 s drains health at a rate that grows with `time` and adds healing. UpdateStats
 * rebuilds every stat from a player base plus the weapon, armor, misc and three active potion
 * slots; after GameStart each slot holds an Item, the shared `empty` one when vacant. Battles and
 * the end screen pause play with Time.timeScale 0, so waits that must run while paused use real
 * time. GameStart must run first: it fills the enemy and item lists and the slots before `canPlay`
 * lets FixedUpdate read them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Scene-wide singleton reached through `instance`. All player state lives directly in its fields,
/// so every stat formula, coroutine and UI handler below reads and writes the same values.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Stat record for one enemy kind. One instance per kind lives in `enemies`, and board images
    /// are matched back to it by their current sprite through EnemyFinder.
    /// </summary>
    public class Enemy
    {
        public int health;
        public int damage;
        /// <summary>
        /// Compared with playerAttackSpeed in Battle, where the ratio of the two sets how many hits
        /// each side makes per round; 128 matches the player's starting speed one to one.
        /// </summary>
        public int attackSpeed;
        /// <summary>
        /// Both drops are later scaled in AddEXP and AddMoney, including by multiMultiplier, so
        /// these are the amounts of a first win with no items.
        /// </summary>
        public int expDrop;
        public int moneyDrop;
        /// <summary>
        /// The plain picture shown on the battle screen.
        /// </summary>
        public Sprite sprite;
        /// <summary>
        /// Two walking frames for each of four directions, in the order InitializeEnemies passes
        /// them: A and B down, C and D right, E and F up, G and H left.
        /// </summary>
        public Sprite spriteA, spriteB, spriteC, spriteD, spriteE, spriteF, spriteG, spriteH;
        public Enemy(int health, int damage, int attackSpeed, int expDrop, int moneyDrop, Sprite sprite, 
        Sprite spriteA, Sprite spriteB, Sprite spriteC, Sprite spriteD, Sprite spriteE, Sprite spriteF, Sprite spriteG, Sprite spriteH)
        {
            this.health = health;
            this.damage = damage;
            this.attackSpeed = attackSpeed;
            this.expDrop = expDrop;
            this.moneyDrop = moneyDrop;
            this.sprite = sprite;
            this.spriteA = spriteA;
            this.spriteB = spriteB;
            this.spriteC = spriteC;
            this.spriteD = spriteD;
            this.spriteE = spriteE;
            this.spriteF = spriteF;
            this.spriteG = spriteG;
            this.spriteH = spriteH;
        }
    }
    
    /// <summary>
    /// Maps a sprite shown on the board back to its Enemy. For each index i it loads the nine
    /// sprites stored under the number i + 1 and compares them, so resource number n must sit at
    /// enemies[n - 1]. Returns null when nothing matches, and callers use the result directly, so
    /// every sprite put on a board enemy has to come from one of these sets.
    /// </summary>
    public Enemy EnemyFinder(Sprite s)
    {
        for(int i = 0; i < 9; i++)
        {
            // Matching relies on Resources.Load returning the same Sprite object for a path that
            // the Enemy constructor received, so Equals sees the same asset.
            if(s.Equals(Resources.Load<Sprite>("enemies/enemyDown" + (i + 1).ToString() + "a")))
            {
                return enemies[i];
            }
            if(s.Equals(Resources.Load<Sprite>("enemies/enemyDown" + (i + 1).ToString() + "b")))
            {
                return enemies[i];
            }
            if(s.Equals(Resources.Load<Sprite>("enemies/enemyLeft" + (i + 1).ToString() + "a")))
            {
                return enemies[i];
            }
            if(s.Equals(Resources.Load<Sprite>("enemies/enemyLeft" + (i + 1).ToString() + "b")))
            {
                return enemies[i];
            }
            if(s.Equals(Resources.Load<Sprite>("enemies/enemyRight" + (i + 1).ToString() + "a")))
            {
                return enemies[i];
            }
            if(s.Equals(Resources.Load<Sprite>("enemies/enemyRight" + (i + 1).ToString() + "b")))
            {
                return enemies[i];
            }
            if(s.Equals(Resources.Load<Sprite>("enemies/enemyUp" + (i + 1).ToString() + "a")))
            {
                return enemies[i];
            }
            if(s.Equals(Resources.Load<Sprite>("enemies/enemyUp" + (i + 1).ToString() + "b")))
            {
                return enemies[i];
            }
            // The plain numbered sprite is the battle picture; it is checked too, so the battle
            // image and every board frame resolve to the same enemy.
            if(s.Equals(Resources.Load<Sprite>("enemies/enemy" + (i + 1).ToString())))
            {
                return enemies[i];
            }
        }
        return null;
    }
    
    /// <summary>
    /// Shop stock. ItemShop draws from fixed index ranges, so these lists must hold six equipment
    /// and four consumable entries, in the order the Initialize methods add them.
    /// </summary>
    List<Item> equipment = new List<Item>();
    List<Item> consumables = new List<Item>();
    
    /// <summary>
    /// Holds the prefab until GameStart replaces it with the spawned instance; FixedUpdate then
    /// reads that instance's Rigidbody2D velocity.
    /// </summary>
    [SerializeField] private GameObject ball;
    [SerializeField] private GameObject treasure;
    [SerializeField] private GameObject bomb;
    [SerializeField] private GameObject startButton;
    [SerializeField] private GameObject quitButton;
    [SerializeField] private GameObject restartButton;
    [SerializeField] private GameObject exitButton;
    [SerializeField] private GameObject continueButton;
    [SerializeField] private GameObject boardNotificationText;
    [SerializeField] private GameObject equipmentShop;
    [SerializeField] private GameObject consumableShop;
    [SerializeField] private GameObject shopItemImage1;
    [SerializeField] private GameObject shopItemImage2;
    [SerializeField] private GameObject shopItemImage3;
    [SerializeField] private GameObject shopItemNameText;
    [SerializeField] private GameObject shopItemEffectText;
    [SerializeField] private GameObject shopItemDescriptionText;
    [SerializeField] private GameObject weaponImage;
    [SerializeField] private GameObject armorImage;
    [SerializeField] private GameObject miscImage;
    [SerializeField] private GameObject consumableImage1;
    [SerializeField] private GameObject consumableImage2;
    [SerializeField] private GameObject consumableImage3;
    [SerializeField] private GameObject consumableText1;
    [SerializeField] private GameObject consumableText2;
    [SerializeField] private GameObject consumableText3;
    /// <summary>
    /// Stat panel texts, all rewritten by UpdateStats, which Bleed calls on every tick.
    /// </summary>
    [SerializeField] private GameObject healthChangeText;
    [SerializeField] private GameObject attackText;
    [SerializeField] private GameObject defenseText;
    [SerializeField] private GameObject attackSpeedText;
    [SerializeField] private GameObject expText;
    [SerializeField] private GameObject moneyText;
    [SerializeField] private GameObject multiplierText;
    /// <summary>
    /// The three board enemies. FixedUpdate moves them on a circle and swaps their walking frames;
    /// Battle hides a defeated one until Respawn shows it again.
    /// </summary>
    [SerializeField] private GameObject boardEnemyImage1;
    [SerializeField] private GameObject boardEnemyImage2;
    [SerializeField] private GameObject boardEnemyImage3;
    [SerializeField] private GameObject battleEnemyImage;
    [SerializeField] private GameObject battleEnemyHealthBar;
    [SerializeField] private GameObject levelText;
    [SerializeField] private GameObject playerImage;
    [SerializeField] private GameObject playerHealthBar;
    [SerializeField] private GameObject playerHealthText;
    [SerializeField] private GameObject damageTakenText;
    [SerializeField] private GameObject damageDeltText;
    [SerializeField] private GameObject leftNotificationText;

    /// <summary>
    /// Paddles turned by torque in FixedUpdate from the A and D keys.
    /// </summary>
    [SerializeField] private Rigidbody2D left;
    [SerializeField] private Rigidbody2D right;

    /// <summary>
    /// Spawn point of the ball in GameStart.
    /// </summary>
    [SerializeField] private Vector3 startPos;

    // player stats
    private float playerCurrentHealth;
    /// <summary>
    /// Each stat has a Base and a Multiplier. UpdateStats adds item bonuses to the Base and
    /// multiplies by the item multipliers, then stores the result in the plain field.
    /// playerMaxHealth starts at 100 so GameStart can fill health before the first recompute.
    /// </summary>
    private float playerMaxHealth = 100f;
    private float playerMaxHealthBase = 100f;
    private float playerHealthMultiplier = 1f;
    private float playerDamage = 1f;
    private float playerDamageBase = 1f;
    private float playerDamageMultiplier = 1f;
    private float playerDefense;
    private float playerDefenseBase;
    private float playerDefenseMultiplier = 1f;
    /// <summary>
    /// At 128 this equals the speed of enemies one and two, so the starting battle ratio against
    /// them is 1. UpdateStats only multiplies this value, so items can scale attack speed but never
    /// add to it.
    /// </summary>
    private float playerAttackSpeed = 128f;
    private float playerAttackSpeedBase = 128f;
    private float playerAttackSpeedMultiplier = 1f;

    /// <summary>
    /// experienceMultiplier scales AddEXP. experienceForNextLevel starts at 10 and doubles with
    /// each level.
    /// </summary>
    private float experienceMultiplier = 1f;
    private float experience;
    private float experienceForNextLevel = 10f;
    private int playerLevel = 1;
    /// <summary>
    /// A float, so multiplied rewards keep their fractions; the panel rounds the value with format
    /// "0".
    /// </summary>
    private float money;
    private float moneyBase;
    private float moneyMultiplier = 1f;
    private float playerHealing;
    private float playerHealingBase;
    private float playerHealingMultiplier = 1f;
    private float playerLifeSteal;
    private float playerLifeStealBase;
    private float playerLifeStealMultiplier = 1f;
    /// <summary>
    /// Extra player attacks added to the first volley of each battle, summed from the slots in
    /// UpdateBattleStartHits.
    /// </summary>
    private int playerBattleStartHits;
    private int playerBattleStartHitsBase;

    // equipment and consumables
    public enum EquipmentType { 
        weapon, armor, misc, consumable 
    }
    /// <summary>
    /// One item definition, shared by reference between the shop lists and the player slots; no
    /// code here changes an item after Create. Base fields are added and Multiplier fields are
    /// multiplied in the stat formulas. That is why Create defaults bases to 0 and multipliers to
    /// 1: an item that leaves a stat alone is neutral in both the sums and the products.
    /// </summary>
    public class Item
    {
        public float healingBase;
        public float healingMultiplier;
        public float healthBase;
        public float healthMultiplier;
        public float damageBase;
        public float damageMultiplier;
        public float defenseBase;
        public float defenseMultiplier;
        public float attackSpeedMultiplier;
        public float moneyBase;
        public float moneyMultiplier;
        public float lifeStealBase;
        public float lifeStealMultiplier;
        public float remainingHPDamagePercent;

        public float reflectBase;
        public float reflectMultiplier;
        public float expBase;
        public float expMultiplier;
        public int battleStartHits;
        public float bleedBase;
        public float bleedMultiplier;

        /// <summary>
        /// duration is how long a potion stays active in ConsumableExpiration, in scaled seconds.
        /// adventureMultiplier and greedMultiplier default to 0 and are summed across the active
        /// slots rather than multiplied, so they only act while a potion that sets them is running.
        /// </summary>
        public float duration;
        public float adventureMultiplier;
        public float greedMultiplier;
        
        /// <summary>
        /// Checked against money and subtracted in BuyItemHelper.
        /// </summary>
        public int cost;
        
        public string name;
        public string effectDescription;
        public string description;
        public EquipmentType type;
        /// <summary>
        /// Shown on the shop offer and on the player's slot icon once bought.
        /// </summary>
        public Sprite sprite;

        /// <summary>
        /// Named optional parameters let the item tables set only what differs from neutral;
        /// anything not passed is 0 for a base and 1 for a multiplier.
        /// </summary>
        public static Item Create(float healingBase = 0f, float healingMultiplier = 1f, float healthBase = 0f, 
        float healthMultiplier = 1f, float damageBase = 0f, float damageMultiplier = 1f, float defenseBase = 0f, 
        float defenseMultiplier = 1f, float attackSpeedMultiplier = 1f, float moneyBase = 0f, float moneyMultiplier = 1f,
        float lifeStealBase = 0f, float lifeStealMultiplier = 1f, float remainingHPDamagePercent = 0f, float reflectBase = 0f, 
        float reflectMultiplier = 1f, float expBase = 0f, float expMultiplier = 1f, int battleStartHits = 0, float bleedBase = 0f, 
        float bleedMultiplier = 1f, float duration = 0f, float adventureMultiplier = 0f, float greedMultiplier = 0f, int cost = 0, string name = "",
        string effectDescription = "", string description = "", EquipmentType type = EquipmentType.weapon, Sprite sprite = null)
        {
            Item item = new Item();
            item.healingBase = healingBase;
            item.healingMultiplier = healingMultiplier;
            item.healthBase = healthBase;
            item.healthMultiplier = healthMultiplier;
            item.damageBase = damageBase;
            item.damageMultiplier = damageMultiplier;
            item.defenseBase = defenseBase;
            item.defenseMultiplier = defenseMultiplier;
            item.attackSpeedMultiplier = attackSpeedMultiplier;
            item.moneyBase = moneyBase;
            item.moneyMultiplier = moneyMultiplier;
            item.lifeStealBase = lifeStealBase;
            item.lifeStealMultiplier = lifeStealMultiplier;
            item.remainingHPDamagePercent = remainingHPDamagePercent;
            item.reflectBase = reflectBase;
            item.reflectMultiplier = reflectMultiplier;
            item.expBase = expBase;
            item.expMultiplier = expMultiplier;
            item.battleStartHits = battleStartHits;
            item.bleedBase = bleedBase;
            item.bleedMultiplier = bleedMultiplier;
            
            item.duration = duration;
            item.adventureMultiplier = adventureMultiplier;
            item.greedMultiplier = greedMultiplier;
            
            item.cost = cost;
            
            item.name = name;
            item.effectDescription = effectDescription;
            item.description = description;
            item.type = type;
            item.sprite = sprite;
            
            return item;
        }
    }
    /// <summary>
    /// Neutral item placed in every vacant slot, so the stat formulas can read all six slots
    /// without null checks. Vacancy is tested by comparing a slot with this exact instance.
    /// </summary>
    private Item empty = Item.Create();
    private Item playerWeapon;
    private Item playerArmor;
    private Item playerMisc;
    /// <summary>
    /// The stat formulas read the active fields, while the playerConsumable fields hold what was
    /// bought. A held potion counts only after ConsumableExpiration copies it into the active
    /// field, and it leaves both fields when it expires.
    /// </summary>
    private Item activePlayerConsumable1;
    private Item activePlayerConsumable2;
    private Item activePlayerConsumable3;
    private Item playerConsumable1;
    private Item playerConsumable2;
    private Item playerConsumable3;
    /// <summary>
    /// Seconds left on each running potion. FixedUpdate counts them down and UpdateStats shows
    /// them; the real expiry comes from ConsumableExpiration's own wait.
    /// </summary>
    private float playerConsumableRemainingDuration1;
    private float playerConsumableRemainingDuration2;
    private float playerConsumableRemainingDuration3;
    /// <summary>
    /// Play clock in scaled seconds, grown each physics step. It sets the bleed rate (time / 60 hp
    /// per second) and the enemy difficulty in Respawn.
    /// </summary>
    private float time;
    /// <summary>
    /// Orbit angle of the board enemies in degrees, advanced at angularSpeed degrees per second, so
    /// one lap takes 360 / 30 = 12 s.
    /// </summary>
    private float angle;
    private float totalDistanceHealing;
    private float angularSpeed = 30f;
    private Item shopItem1;
    private Item shopItem2;
    private Item shopItem3;
    
    /// <summary>
    /// Pending hide of the board notification, kept so a new message can stop the old timer and
    /// stay up for a full two seconds.
    /// </summary>
    private Coroutine lastRoutine;
    
    private List<Enemy> enemies = new List<Enemy>();
    
    /// <summary>
    /// False until GameStart; it keeps FixedUpdate from reading the slots, lists and ball before
    /// they exist.
    /// </summary>
    private bool canPlay;

    /// <summary>
    /// Reward multiplier for money and experience. Battle raises it by 1 after each win, so the nth
    /// victory's rewards are scaled by n; treasure money uses it too.
    /// </summary>
    public float multiMultiplier = 1f;

    /// <summary>
    /// Selects which live tooltip Update rebuilds each frame. The Show and Hide tooltip methods set
    /// it.
    /// </summary>
    public enum TooltipType
    {
        none,
        weapon,
        armor,
        misc,
        consumable1,
        consumable2,
        consumable3,
        healing,
        attack,
        defense,
        attackSpeed,
        experience,
        money,
        multiplier
    }
    private TooltipType tooltipType;

    public static GameManager instance;

    /// <summary>
    /// Claims the singleton slot, resets the global time scale, and sets frame pacing.
    /// </summary>
    private void Awake()
    {
        // On a scene reload the previous manager has been destroyed, and Unity's overloaded null
        // test treats a destroyed object as null, so the new manager takes `instance`. A second
        // manager in the same scene removes its own GameObject.
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        
        // Time.timeScale is global and survives SceneManager.LoadScene, and GameEnd leaves it at
        // 0, so without this reset a restarted scene would begin frozen.
        Time.timeScale = 1f;
        canPlay = false;

        // Syncs rendering to each display refresh and sets a 60 fps target; FixedUpdate physics
        // runs on its own fixed clock regardless.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 60;
    }

    /// <summary>
    /// Runs per rendered frame. It handles the number keys that start potions and refreshes
    /// whichever live tooltip is selected.
    /// </summary>
    private void Update()
    {
        // Keys 1 to 3 start the potion held in the matching slot.
        if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            // Time.timeScale is 0 while a battle or the end screen pauses play, so potions are
            // refused then with a board message.
            if(Time.timeScale == 0f && playerConsumable1 != empty)
            {
                boardNotificationText.GetComponent<TMP_Text>().text = "your pride does not allow you to use a potion right now";
                boardNotificationText.SetActive(true);
                // Stops the previous hide timer so repeated presses each keep the message up for a
                // full two seconds.
                if (lastRoutine != null)
                {
                    StopCoroutine(lastRoutine);
                }
                lastRoutine = StartCoroutine(ResetBoardNotificationText());
            }
            else if (playerConsumable1 != empty && activePlayerConsumable1 == empty)
            {
                // The active check stops a second press from restarting a potion that is already
                // running, along with its timer.
                StartCoroutine(ConsumableExpiration(1, playerConsumable1.duration));
            }
        }
        if(Input.GetKeyDown(KeyCode.Alpha2))
        {
            if(Time.timeScale == 0f && playerConsumable2 != empty)
            {
                boardNotificationText.GetComponent<TMP_Text>().text = "your pride does not allow you to use a potion right now";
                boardNotificationText.SetActive(true);
                if (lastRoutine != null)
                {
                    StopCoroutine(lastRoutine);
                }
                lastRoutine = StartCoroutine(ResetBoardNotificationText());
            }
            else if (playerConsumable2 != empty && activePlayerConsumable2 == empty)
            {
                StartCoroutine(ConsumableExpiration(2, playerConsumable2.duration));
            }
        }
        if(Input.GetKeyDown(KeyCode.Alpha3))
        {
            if(Time.timeScale == 0f && playerConsumable3 != empty)
            {
                boardNotificationText.GetComponent<TMP_Text>().text = "your pride does not allow you to use a potion right now";
                boardNotificationText.SetActive(true);
                if (lastRoutine != null)
                {
                    StopCoroutine(lastRoutine);
                }
                lastRoutine = StartCoroutine(ResetBoardNotificationText());
            }
            else if (playerConsumable3 != empty && activePlayerConsumable3 == empty)
            {
                StartCoroutine(ConsumableExpiration(3, playerConsumable3.duration));
            }
        }
        switch(tooltipType)
        {
            case TooltipType.weapon:
                break;
            case TooltipType.armor:
                break;
            case TooltipType.misc:
                break;
            case TooltipType.consumable1:
                break;
            case TooltipType.consumable2:
                break;
            case TooltipType.consumable3:
                break;
            // Rebuilt every frame while hovered so the bleed figure follows `time`. time / 60 is
            // the per-second drain Bleed applies; at 90 s of play it reads 1.50/s.
            case TooltipType.healing:
                Tooltip.ShowTooltip_Static("Base Healing: " + playerHealingBase.ToString() +
                "/s\nHealing Multiplier: " + playerHealingMultiplier.ToString() +
                "x\nBleed: -" + (time / 60f).ToString("0.00") + "/s");
                break;
            case TooltipType.attack:
                break;
            case TooltipType.defense:
                break;
            case TooltipType.attackSpeed:
                break;
            case TooltipType.experience:
                break;
            case TooltipType.money:
                break;
            case TooltipType.multiplier:
                break;
        }
    }

    /// <summary>
    /// Runs each physics step once GameStart has set canPlay. It turns the paddles, counts down
    /// potions, advances the play clock, moves the orbiting enemies and the bomb, picks the
    /// enemies' walking frames, and applies distance-based healing.
    /// </summary>
    private void FixedUpdate()
    {
        if(!canPlay)
        {
            return;
        }
        // Holding A turns the left paddle with +200 torque, and releasing applies -100, which
        // swings it back. D does the same on the right paddle with the signs reversed.
        if(Input.GetKey(KeyCode.A))
        {
            left.AddTorque(200f);
        }
        else
        {
            left.AddTorque(-100f);
        }
        if(Input.GetKey(KeyCode.D))
        {
            right.AddTorque(-200f);
        }
        else
        {
            right.AddTorque(100f);
        }
        // Countdown for display only; ConsumableExpiration ends the potion on its own timer.
        if(activePlayerConsumable1 != empty)
        {
            playerConsumableRemainingDuration1 -= Time.deltaTime;
        }
        if(activePlayerConsumable2 != empty)
        {
            playerConsumableRemainingDuration2 -= Time.deltaTime;
        }
        if(activePlayerConsumable3 != empty)
        {
            playerConsumableRemainingDuration3 -= Time.deltaTime;
        }
        // Inside FixedUpdate Time.deltaTime is the fixed step, so `time` grows by scaled seconds
        // of play.
        time += Time.deltaTime;
        angle += Time.deltaTime * angularSpeed;
        // Three points on a circle of radius 2 around the world origin, 120 degrees apart, rotated
        // by `angle` about the z axis.
        boardEnemyImage1.GetComponent<Transform>().position = Vector3.zero + Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.up * 2;
        boardEnemyImage2.GetComponent<Transform>().position = Vector3.zero + Quaternion.AngleAxis(angle + 120, Vector3.forward) * Vector3.up * 2;
        boardEnemyImage3.GetComponent<Transform>().position = Vector3.zero + Quaternion.AngleAxis(angle + 240, Vector3.forward) * Vector3.up * 2;
        // Only visible enemies get new frames. EnemyFinder resolves the current frame, which works
        // because every frame set here belongs to the same Enemy's set.
        if(boardEnemyImage1.activeSelf)
        {
            Enemy enemy = EnemyFinder(boardEnemyImage1.GetComponent<SpriteRenderer>().sprite);
            // The quadrant picks the direction set. Upper right uses the up frames (E, F), upper
            // left the left frames (H, G), lower left the down frames (A, B), and lower right the
            // right frames (D, C). A point exactly on an axis matches no branch and keeps its
            // sprite.
            if(boardEnemyImage1.GetComponent<Transform>().position.normalized.x > 0 && boardEnemyImage1.GetComponent<Transform>().position.normalized.y > 0)
            {
                // A normalized y is the sine of the angle from the horizontal, so 0.382, 0.707 and
                // 0.923 split the quadrant at about 22.5, 45 and 67.5 degrees. The a and b frames
                // alternate across the four bands, so the frame flips every 22.5 degrees, about
                // every 0.75 s at 30 degrees per second.
                if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y < 0.382)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteE;
                }
                else if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y < 0.707)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteF;
                }
                else if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y < 0.923)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteE;
                }
                else
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteF;
                }
            }
            else if(boardEnemyImage1.GetComponent<Transform>().position.normalized.x < 0 && boardEnemyImage1.GetComponent<Transform>().position.normalized.y > 0)
            {
                if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y < 0.382)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteH;
                }
                else if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y < 0.707)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteG;
                }
                else if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y < 0.923)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteH;
                }
                else
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteG;
                }
            }
            else if(boardEnemyImage1.GetComponent<Transform>().position.normalized.x < 0 && boardEnemyImage1.GetComponent<Transform>().position.normalized.y < 0)
            {
                // In the lower quadrants y is negative, so the bands are tested with the same
                // magnitudes from zero downward.
                if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y > -0.382)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteA;
                }
                else if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y > -0.707)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteB;
                }
                else if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y > -0.923)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteA;
                }
                else
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteB;
                }
            }
            else if(boardEnemyImage1.GetComponent<Transform>().position.normalized.x > 0 && boardEnemyImage1.GetComponent<Transform>().position.normalized.y < 0)
            {
                if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y > -0.382)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteD;
                }
                else if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y > -0.707)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteC;
                }
                else if(boardEnemyImage1.GetComponent<Transform>().position.normalized.y > -0.923)
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteD;
                }
                else
                {
                    boardEnemyImage1.GetComponent<SpriteRenderer>().sprite = enemy.spriteC;
                }
            }
        }
        // Same frame choice as for the first image.
        if(boardEnemyImage2.activeSelf)
        {
            Enemy enemy = EnemyFinder(boardEnemyImage2.GetComponent<SpriteRenderer>().sprite);
            if(boardEnemyImage2.GetComponent<Transform>().position.normalized.x > 0 && boardEnemyImage2.GetComponent<Transform>().position.normalized.y > 0)
            {
                if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y < 0.382)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteE;
                }
                else if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y < 0.707)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteF;
                }
                else if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y < 0.923)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteE;
                }
                else
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteF;
                }
            }
            else if(boardEnemyImage2.GetComponent<Transform>().position.normalized.x < 0 && boardEnemyImage2.GetComponent<Transform>().position.normalized.y > 0)
            {
                if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y < 0.382)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteH;
                }
                else if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y < 0.707)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteG;
                }
                else if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y < 0.923)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteH;
                }
                else
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteG;
                }
            }
            else if(boardEnemyImage2.GetComponent<Transform>().position.normalized.x < 0 && boardEnemyImage2.GetComponent<Transform>().position.normalized.y < 0)
            {
                if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y > -0.382)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteA;
                }
                else if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y > -0.707)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteB;
                }
                else if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y > -0.923)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteA;
                }
                else
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteB;
                }
            }
            else if(boardEnemyImage2.GetComponent<Transform>().position.normalized.x > 0 && boardEnemyImage2.GetComponent<Transform>().position.normalized.y < 0)
            {
                if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y > -0.382)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteD;
                }
                else if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y > -0.707)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteC;
                }
                else if(boardEnemyImage2.GetComponent<Transform>().position.normalized.y > -0.923)
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteD;
                }
                else
                {
                    boardEnemyImage2.GetComponent<SpriteRenderer>().sprite = enemy.spriteC;
                }
            }
        }
        // Same frame choice as for the first image.
        if(boardEnemyImage3.activeSelf)
        {
            Enemy enemy = EnemyFinder(boardEnemyImage3.GetComponent<SpriteRenderer>().sprite);
            if(boardEnemyImage3.GetComponent<Transform>().position.normalized.x > 0 && boardEnemyImage3.GetComponent<Transform>().position.normalized.y > 0)
            {
                if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y < 0.382)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteE;
                }
                else if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y < 0.707)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteF;
                }
                else if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y < 0.923)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteE;
                }
                else
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteF;
                }
            }
            else if(boardEnemyImage3.GetComponent<Transform>().position.normalized.x < 0 && boardEnemyImage3.GetComponent<Transform>().position.normalized.y > 0)
            {
                if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y < 0.382)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteH;
                }
                else if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y < 0.707)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteG;
                }
                else if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y < 0.923)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteH;
                }
                else
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteG;
                }
            }
            else if(boardEnemyImage3.GetComponent<Transform>().position.normalized.x < 0 && boardEnemyImage3.GetComponent<Transform>().position.normalized.y < 0)
            {
                if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y > -0.382)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteA;
                }
                else if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y > -0.707)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteB;
                }
                else if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y > -0.923)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteA;
                }
                else
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteB;
                }
            }
            else if(boardEnemyImage3.GetComponent<Transform>().position.normalized.x > 0 && boardEnemyImage3.GetComponent<Transform>().position.normalized.y < 0)
            {
                if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y > -0.382)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteD;
                }
                else if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y > -0.707)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteC;
                }
                else if(boardEnemyImage3.GetComponent<Transform>().position.normalized.y > -0.923)
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteD;
                }
                else
                {
                    boardEnemyImage3.GetComponent<SpriteRenderer>().sprite = enemy.spriteC;
                }
            }
        }
        // The bomb circles at radius 1 at twice the enemies' angular rate in the opposite
        // direction: 60 degrees per second, one lap every 6 s.
        bomb.GetComponent<Transform>().position = Quaternion.AngleAxis(angle * -2, Vector3.forward) * Vector3.up * 1;
        // Adventure values are summed across the active potions. Every slot defaults to 0, so this
        // stays 0 unless such a potion is running.
        float consumableAdventureMultiplier = activePlayerConsumable1.adventureMultiplier + activePlayerConsumable2.adventureMultiplier + activePlayerConsumable3.adventureMultiplier;
        if (consumableAdventureMultiplier > 0)
        {
            // Healing per physics step from ball speed: speed × summed adventure / 200 × every
            // healing multiplier. For example, speed 10 with one potion gives 0.05 per step, which
            // is 2.5 hp/s at 50 steps per second. It is not capped here; Bleed's next tick clamps
            // health to the maximum.
            float distanceHealing = ball.GetComponent<Rigidbody2D>().velocity.magnitude * consumableAdventureMultiplier / 200f;
            distanceHealing *= playerHealingMultiplier * playerWeapon.healingMultiplier * playerArmor.healingMultiplier * playerMisc.healingMultiplier * activePlayerConsumable1.healingMultiplier * activePlayerConsumable2.healingMultiplier * activePlayerConsumable3.healingMultiplier;
            totalDistanceHealing += distanceHealing;
            UpdateHealing();
            // Health only grows while play runs at a nonzero time scale, though the running total
            // above keeps counting.
            if(Time.timeScale != 0f)
            {
                playerCurrentHealth += distanceHealing;
            }
        }
    }

    /// <summary>
    /// Treasure reward: a flat 1 sent through AddMoney's item and multiMultiplier scaling, with a
    /// notification that hides after 2 s.
    /// </summary>
    public void hitTreasure()
    {
        AddMoney(1, true);
    }

    /// <summary>
    /// Bomb hit: 5 damage through TakeDamage, a seven-frame explosion at 0.05 s per frame, 3 s
    /// hidden, then the bomb and treasure come back. Every wait is scaled, so a pause stretches the
    /// sequence.
    /// </summary>
    public IEnumerator bombExplosion()
    {
        TakeDamage(5);
        // The collider goes off first so the ball cannot set the bomb off again while it explodes.
        bomb.GetComponent<CircleCollider2D>().enabled = false;
        treasure.SetActive(false);
        leftNotificationText.GetComponent<TMP_Text>().text = "Took " + (5).ToString() + " damage!";
        leftNotificationText.SetActive(true);
        // Cancelling before Invoke leaves only the newest message's two-second timer pending.
        CancelInvoke("ResetLeftNotificationText");
        Invoke("ResetLeftNotificationText", 2);
        bomb.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("board/explosion1");
        yield return new WaitForSeconds(0.05f);
        bomb.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("board/explosion2");
        yield return new WaitForSeconds(0.05f);
        bomb.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("board/explosion3");
        yield return new WaitForSeconds(0.05f);
        bomb.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("board/explosion4");
        yield return new WaitForSeconds(0.05f);
        bomb.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("board/explosion5");
        yield return new WaitForSeconds(0.05f);
        bomb.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("board/explosion6");
        yield return new WaitForSeconds(0.05f);
        bomb.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("board/explosion7");
        yield return new WaitForSeconds(0.05f);
        bomb.SetActive(false);
        yield return new WaitForSeconds(3f);
        bomb.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("board/bomb");
        bomb.SetActive(true);
        bomb.GetComponent<CircleCollider2D>().enabled = true;
        treasure.SetActive(true);
    }

    /// <summary>
    /// Fills the three offers with distinct random items from one list and shows their images and
    /// the exit button. It also records in currentShop which list was used, for BuyItem's exit.
    /// </summary>
    public void ItemShop(bool isEquipmentShop)
    {
        List<Item> generated = new List<Item>();
        currentShop = isEquipmentShop;
        if(isEquipmentShop)
        {
            for(int i = 0; i < 3; i++)
            {
                // An int Range excludes its upper bound, so this covers indices 0 to 5 of the six
                // equipment entries.
                int x = UnityEngine.Random.Range(0, 6);
                if(generated.Contains(equipment[x]))
                {
                    // A duplicate pick undoes the step, so the loop ends only once three distinct
                    // items are drawn; each list needs at least three distinct entries in range.
                    i--;
                }
                else
                {
                    generated.Add(equipment[x]);
                }
            }
        }
        else
        {
            for(int i = 0; i < 3; i++)
            {
                // Indices 0 to 3, one for each of the four potions.
                int x = UnityEngine.Random.Range(0, 4);
                if(generated.Contains(consumables[x]))
                {
                    i--;
                }
                else
                {
                    generated.Add(consumables[x]);
                }
            }
        }
        // The picks are kept so BuyItem and ShowItemShopStats can look them up by choice number.
        shopItem1 = generated[0];
        shopItem2 = generated[1];
        shopItem3 = generated[2];
        shopItemImage1.GetComponent<Image>().sprite = generated[0].sprite;
        shopItemImage2.GetComponent<Image>().sprite = generated[1].sprite;
        shopItemImage3.GetComponent<Image>().sprite = generated[2].sprite;
        shopItemImage1.SetActive(true);
        shopItemImage2.SetActive(true);
        shopItemImage3.SetActive(true);
        exitButton.SetActive(true);
    }

    /// <summary>
    /// Choices 1 to 3 try to buy that offer. Any other value is the exit: it hides the shop UI,
    /// closes the visited shop for 15 s and unpauses.
    /// </summary>
    public void BuyItem(int choice)
    {
        if(choice == 1)
        {
            BuyItemHelper(shopItem1, choice);
        }
        else if(choice == 2)
        {
            BuyItemHelper(shopItem2, choice);
        }
        else if(choice == 3)
        {
            BuyItemHelper(shopItem3, choice);
        }
        else
        {
            shopItemImage1.SetActive(false);
            shopItemImage2.SetActive(false);
            shopItemImage3.SetActive(false);
            shopItemNameText.SetActive(false);
            shopItemEffectText.SetActive(false);
            shopItemDescriptionText.SetActive(false);
            exitButton.SetActive(false);
            // The shop picked in ItemShop is the one that closes.
            if(currentShop)
            {
                StartCoroutine(RespawnEquipmentShop());
            }
            else
            {
                StartCoroutine(RespawnConsumableShop());
            }
            // Set after the coroutine starts. The coroutine runs up to its first yield at once, so
            // the shop is already hidden, and its 15 s wait counts scaled time from here on.
            Time.timeScale = 1f;
        }
    }

    /// <summary>
    /// True for the equipment shop, false for consumables; ItemShop sets it and the exit reads it.
    /// </summary>
    bool currentShop;

    /// <summary>
    /// Buys the item if money covers the cost, comparing floats, so exactly the cost is enough. It
    /// puts the item in its slot by type, charges, hides the bought offer and refreshes stats;
    /// otherwise it shows a refusal.
    /// </summary>
    public void BuyItemHelper(Item item, int choice)
    {
        if(money >= item.cost)
        {
            switch(item.type)
            {
                case EquipmentType.weapon:
                    playerWeapon = item;
                    weaponImage.GetComponent<SpriteRenderer>().sprite = playerWeapon.sprite;
                    break;
                case EquipmentType.armor:
                    playerArmor = item;
                    armorImage.GetComponent<SpriteRenderer>().sprite = playerArmor.sprite;
                    break;
                case EquipmentType.misc:
                    playerMisc = item;
                    miscImage.GetComponent<SpriteRenderer>().sprite = playerMisc.sprite;
                    break;
                case EquipmentType.consumable:
                    // Item has no Equals override, so this is the same reference test as comparing
                    // with `empty`. A slot whose potion is still running is not free, because the
                    // held field is cleared only on expiry.
                    if(playerConsumable1.Equals(empty))
                    {
                        playerConsumable1 = item;
                        consumableImage1.GetComponent<SpriteRenderer>().sprite = playerConsumable1.sprite;
                    }
                    else if(playerConsumable2.Equals(empty))
                    {
                        playerConsumable2 = item;
                        consumableImage2.GetComponent<SpriteRenderer>().sprite = playerConsumable2.sprite;
                    }
                    else if(playerConsumable3.Equals(empty))
                    {
                        playerConsumable3 = item;
                        consumableImage3.GetComponent<SpriteRenderer>().sprite = playerConsumable3.sprite;
                    }
                    else
                    {
                        // All three slots are full: it returns before charging and before any
                        // message, so nothing is spent and the shop text stays as it was.
                        return;
                    }
                    break;
            }
            // Equipment is replaced without refund; the old item is dropped from its slot.
            money -= item.cost;
            // Hiding the bought image stops the same offer from being bought twice on this visit.
            if(choice == 1)
            {
                shopItemImage1.SetActive(false);
            }
            else if(choice == 2)
            {
                shopItemImage2.SetActive(false);
            }
            else if(choice == 3)
            {
                shopItemImage3.SetActive(false);
            }
            shopItemNameText.GetComponent<TMP_Text>().text = "Bought " + item.name + "!";
            shopItemEffectText.SetActive(false);
            shopItemDescriptionText.SetActive(false);
            // Recomputes every stat so a new weapon, armor or misc applies at once. A bought
            // potion changes nothing until its number key starts it.
            UpdateStats();
        }
        else
        {
            // No money is taken and nothing is equipped on this path.
            shopItemNameText.GetComponent<TMP_Text>().text = "Not Enough Money!";
            shopItemEffectText.SetActive(false);
            shopItemDescriptionText.SetActive(false);
        }
    }
    /// <summary>
    /// Fills the name, effect and description texts for the hovered offer and shows them.
    /// </summary>
    public void ShowItemShopStats(int choice)
    {
        Item item;
        if(choice == 1)
        {
            item = shopItem1;
        }
        else if(choice == 2)
        {
            item = shopItem2;
        }
        else
        {
            item = shopItem3;
        }
        shopItemNameText.GetComponent<TMP_Text>().text = item.name;
        shopItemEffectText.GetComponent<TMP_Text>().text = item.effectDescription;
        shopItemDescriptionText.GetComponent<TMP_Text>().text = item.description;
        shopItemNameText.SetActive(true);
        shopItemEffectText.SetActive(true);
        shopItemDescriptionText.SetActive(true);
    }

    /// <summary>
    /// Starts a battle with a board enemy: it pauses play, shows that enemy's battle sprite and
    /// hands off to the Battle coroutine.
    /// </summary>
    public void BattleStart(GameObject enemySprite)
    {
        // timeScale 0 halts physics, FixedUpdate's clock, the Bleed repeat and every scaled wait,
        // so the board freezes while Battle animates with realtime waits.
        Time.timeScale = 0f;
        leftNotificationText.SetActive(false);

        // EnemyFinder reads the board image's current frame, so the image must still show that
        // enemy's sprite when this runs.
        battleEnemyImage.GetComponent<SpriteRenderer>().sprite = EnemyFinder(enemySprite.GetComponent<SpriteRenderer>().sprite).sprite;
        StartCoroutine(Battle(enemySprite));
    }

    /// <summary>
    /// Plays one battle in rounds while play is paused. Each round the player makes ceil(ratio)
    /// attacks and the enemy ceil(1 / ratio), then one second of bleed and healing is applied. It
    /// ends when either side's health reaches 0 or less, leading to GameEnd, or to rewards, an
    /// enemy respawn and the continue button.
    /// </summary>
    IEnumerator Battle(GameObject enemySprite)
    {
        Enemy enemy = EnemyFinder(enemySprite.GetComponent<SpriteRenderer>().sprite);
        battleEnemyHealthBar.GetComponent<HealthBar>().SetMaxHealth(enemy.health);
        battleEnemyHealthBar.GetComponent<HealthBar>().SetHealth(enemy.health);
        float enemyHealth = enemy.health;

        // used to determine number of ticks between each battle round
        float attackSpeedRatio = playerAttackSpeed / enemy.attackSpeed;

        // Worked ratios: 128 against enemy3's 256 gives 0.5, so one player attack then two enemy
        // attacks per round. The Club gives 128 × 0.25 = 32 against enemy1's 128, a ratio of 0.25:
        // one player attack then four enemy attacks.
        bool firstRound = true;

        battleEnemyImage.SetActive(true);
        battleEnemyHealthBar.SetActive(true);
        UpdateBattleStartHits();
        // Both inner loops repeat the health checks, so a volley stops the moment either side
        // falls.
        while(playerCurrentHealth > 0 && enemyHealth > 0)
        {
            for(int i = 0; i < attackSpeedRatio && playerCurrentHealth > 0 && enemyHealth > 0; i++)
            {
                if(firstRound)
                {
                    // Applied only once: pulling i below zero lengthens only the first volley.
                    // With ratio 1 and 2 start hits, i runs -2, -1, 0 and three attacks land.
                    i -= playerBattleStartHits;
                }
                firstRound = false;
                // WaitForSecondsRealtime is needed because timeScale is 0 here, and a scaled wait
                // would never finish. Sixteen steps of 0.1 lift the player image 1.6 units over at
                // least 0.16 s; the loop below brings it back down.
                for(int q = 0; q < 16; q++)
                {
                    playerImage.GetComponent<Transform>().position += new Vector3(0, 0.1f, 0);
                    yield return new WaitForSecondsRealtime(0.01f);
                }
                // Enemies have no defense; the full playerDamage is subtracted.
                enemyHealth -= playerDamage;
                damageDeltText.GetComponent<TMP_Text>().text = "-" + (playerDamage).ToString();
                // Alpha counter for the fade. It drops by 16 before each write, so the text goes
                // 240, 224, … 0 across the 16 return steps and is fully transparent when the swing
                // ends.
                int delt = 256;
                damageDeltText.SetActive(true);
                battleEnemyHealthBar.GetComponent<HealthBar>().SetHealth(enemyHealth);
                // Life steal is added on every hit, from the summed bases times the product of the
                // life-steal multipliers, and capped at max health right after.
                playerCurrentHealth += (playerLifeStealBase + playerWeapon.lifeStealBase + playerArmor.lifeStealBase + playerMisc.lifeStealBase + 
                activePlayerConsumable1.lifeStealBase + activePlayerConsumable2.lifeStealBase + activePlayerConsumable3.lifeStealBase) * playerLifeStealMultiplier * playerWeapon.lifeStealMultiplier * playerArmor.lifeStealMultiplier * playerMisc.lifeStealMultiplier * 
                activePlayerConsumable1.lifeStealMultiplier * activePlayerConsumable2.lifeStealMultiplier * activePlayerConsumable3.lifeStealMultiplier;
                playerCurrentHealth = Mathf.Min(playerMaxHealth, playerCurrentHealth);
                playerHealthBar.GetComponent<HealthBar>().SetHealth(playerCurrentHealth);
                playerHealthText.GetComponent<TMP_Text>().text = playerCurrentHealth.ToString("#") + "/" + playerMaxHealth.ToString();
                
                for(int q = 0; q < 16; q++)
                {
                    playerImage.GetComponent<Transform>().position += new Vector3(0, -0.1f, 0);
                    yield return new WaitForSecondsRealtime(0.01f);
                    delt -= 16;
                    damageDeltText.GetComponent<TMP_Text>().faceColor = new Color32(255, 255, 255, (byte)delt);
                }
            }
            damageDeltText.SetActive(false);
            // 1f / attackSpeedRatio turns the same ratio into the enemy's attack count, so a
            // faster player faces fewer enemy hits per round, though never fewer than one.
            for(int i = 0; i < 1f / attackSpeedRatio && playerCurrentHealth > 0 && enemyHealth > 0; i++)
            {
                for(int q = 0; q < 16; q++)
                {
                    battleEnemyImage.GetComponent<Transform>().position += new Vector3(0, -0.1f, 0);
                    yield return new WaitForSecondsRealtime(0.01f);
                }
                // Enemy damage goes through TakeDamage, which subtracts defense and never lets a
                // hit heal.
                TakeDamage(enemy.damage);
                damageTakenText.GetComponent<TMP_Text>().text = "-" + (enemy.damage - playerDefense).ToString();
                damageTakenText.SetActive(true);
                int delt = 256;
                for(int q = 0; q < 16; q++)
                {
                    battleEnemyImage.GetComponent<Transform>().position += new Vector3(0, 0.1f, 0);
                    yield return new WaitForSecondsRealtime(0.01f);
                    delt -= 16;
                    damageTakenText.GetComponent<TMP_Text>().faceColor = new Color32(255, 255, 255, (byte)delt);
                }
            }
            damageTakenText.SetActive(false);
            // Each round counts as one second of board time: one second of bleed (time / 60) and
            // one second of healing. This takes the place of Bleed, whose repeating Invoke does
            // not fire while timeScale is 0. For example, at 90 s of play with healing 1, a round
            // costs 1.5 and heals 1.
            playerCurrentHealth -= time / 60f;
            playerCurrentHealth += (playerHealingBase + playerWeapon.healingBase + playerArmor.healingBase + playerMisc.healingBase +
            activePlayerConsumable1.healingBase + activePlayerConsumable2.healingBase + activePlayerConsumable3.healingBase) * playerHealingMultiplier * playerWeapon.healingMultiplier * playerArmor.healingMultiplier * playerMisc.healingMultiplier *
            activePlayerConsumable1.healingMultiplier * activePlayerConsumable2.healingMultiplier * activePlayerConsumable3.healingMultiplier;
            playerCurrentHealth = Mathf.Min(playerMaxHealth, playerCurrentHealth);
            playerHealthBar.GetComponent<HealthBar>().SetHealth(playerCurrentHealth);
            playerHealthText.GetComponent<TMP_Text>().text = playerCurrentHealth.ToString("#") + "/" + playerMaxHealth.ToString();
        }
        damageDeltText.SetActive(false);
        damageTakenText.SetActive(false);

        // A loss goes straight to GameEnd, which keeps timeScale at 0 and leaves the battle
        // display on screen.
        if(playerCurrentHealth <= 0)
        {
            GameEnd();
        }
        else
        {
            battleEnemyImage.SetActive(false);
            battleEnemyHealthBar.SetActive(false);
            // The respawn coroutine runs on this manager, not on the enemy, so hiding the enemy
            // does not stop it. Its scaled wait starts counting only once play resumes.
            enemySprite.SetActive(false);
            StartCoroutine(Respawn(enemySprite));
            float totalProfit = 0;
            // AddMoney replaces the left notification text and AddEXP appends to it, so this order
            // builds the reward message, and the greed line appends last. isTreasure is false, so
            // no timer hides the message before ContinueAfterBattle.
            totalProfit += AddMoney(enemy.moneyDrop, false);
            totalProfit += AddEXP(enemy.expDrop);

            float consumableGreedMultiplier = activePlayerConsumable1.greedMultiplier + activePlayerConsumable2.greedMultiplier + activePlayerConsumable3.greedMultiplier;
            if(consumableGreedMultiplier > 0)
            {
                UpdateHealing();
                float greedHealing = totalProfit * consumableGreedMultiplier * playerHealingMultiplier * playerWeapon.healingMultiplier *
                playerArmor.healingMultiplier * playerMisc.healingMultiplier * activePlayerConsumable1.healingMultiplier * activePlayerConsumable2.healingMultiplier * 
                activePlayerConsumable3.healingMultiplier;
                playerCurrentHealth += greedHealing;
                playerCurrentHealth = Mathf.Min(playerMaxHealth, playerCurrentHealth);
                playerHealthBar.GetComponent<HealthBar>().SetHealth(playerCurrentHealth);
                playerHealthText.GetComponent<TMP_Text>().text = playerCurrentHealth.ToString("#") + "/" + playerMaxHealth.ToString();
                leftNotificationText.GetComponent<TMP_Text>().text += "\nHealed for " + greedHealing.ToString("#") + "!";
            }
            // Raised only after the rewards are paid, so this win used the old value.
            multiMultiplier++;
            continueButton.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the reward message and unpauses, which resumes physics, Bleed and every scaled wait.
    /// </summary>
    public void ContinueAfterBattle()
    {
        leftNotificationText.SetActive(false);
        continueButton.SetActive(false);
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Defense is subtracted and the result floored at 0, so armor can cancel a hit but never heal,
    /// and negative defense adds to each hit. With Flimsy Sandals (0.5), a 3-damage hit costs 2.5;
    /// the bomb's 5 against -1 defense costs 6. Death is not checked here; Battle's loop and Bleed
    /// check health.
    /// </summary>
    public void TakeDamage(int damage)
    {
        playerCurrentHealth -= Mathf.Max(damage - playerDefense, 0);
        playerHealthBar.GetComponent<HealthBar>().SetHealth(playerCurrentHealth);
        playerHealthText.GetComponent<TMP_Text>().text = playerCurrentHealth.ToString("#") + "/" + playerMaxHealth.ToString();
    }
    
    /// <summary>
    /// Returns a random point within the last 60 seconds of play time, floored at 0, so enemy
    /// strength trails the clock with some spread. At time 100 it lies between 40 and 100.
    /// </summary>
    public float timeBasedDifficultlyValue()
    {
        return UnityEngine.Random.Range(Mathf.Max(0, time - 60), time);
    }
    
    /// <summary>
    /// Waits 3 to 5 scaled seconds, picks an enemy kind from the difficulty value, puts its first
    /// down frame on the board image and shows it. FixedUpdate then turns that frame to match the
    /// orbit position.
    /// </summary>
    IEnumerator Respawn(GameObject boardEnemy)
    {
        float x = UnityEngine.Random.Range(3f, 5f);
        yield return new WaitForSeconds(x);
        float y = timeBasedDifficultlyValue();
        float z = UnityEngine.Random.Range(0f, 1f);
        // Difficulty bands: under 30 only enemy1; 30 to 60 an even split of enemies 1 and 2; 60 to
        // 90, 16% enemy1, 70% enemy2 and 14% enemy3; 90 to 120 an even split of 2 and 3; 120 and
        // above only enemy3. z is uniform from 0 to 1.
        if(y < 30)
        {
            boardEnemy.GetComponent<SpriteRenderer>().sprite = enemies[0].spriteA;
        }
        else if(y >= 30 && y < 60)
        {
            if(z < 0.5f)
            {
                boardEnemy.GetComponent<SpriteRenderer>().sprite = enemies[0].spriteA;
            }
            else
            {
                boardEnemy.GetComponent<SpriteRenderer>().sprite = enemies[1].spriteA;
            }
        }
        else if(y >= 60 && y < 90)
        {
            if(z < 0.16f)
            {
                boardEnemy.GetComponent<SpriteRenderer>().sprite = enemies[0].spriteA;
            }
            else if(z >= 0.16f && z < 0.86f)
            {
                boardEnemy.GetComponent<SpriteRenderer>().sprite = enemies[1].spriteA;
            }
            else
            {
                boardEnemy.GetComponent<SpriteRenderer>().sprite = enemies[2].spriteA;
            }
        }
        else if(y >= 90 && y < 120)
        {
            if(z < 0.5f)
            {
                boardEnemy.GetComponent<SpriteRenderer>().sprite = enemies[1].spriteA;
            }
            else
            {
                boardEnemy.GetComponent<SpriteRenderer>().sprite = enemies[2].spriteA;
            }
        }
        else
        {
            boardEnemy.GetComponent<SpriteRenderer>().sprite = enemies[2].spriteA;
        }
        Update();
        // Shown last, once the new sprite is in place.
        boardEnemy.SetActive(true);
    }

    /// <summary>
    /// Recomputes every derived stat from the bases, equipped items and active potions, and
    /// rewrites the whole stat panel. Bleed calls it twice per tick, and purchases and potion
    /// expiry call it too, so a slot change shows within 0.1 s of play.
    /// </summary>
    public void UpdateStats()
    {
        // The bar and text show current health before playerMaxHealth is recomputed; the text is
        // rewritten with the new maximum below, after the bar's maximum is set.
        playerHealthBar.GetComponent<HealthBar>().SetHealth(playerCurrentHealth);
        playerHealthText.GetComponent<TMP_Text>().text = playerCurrentHealth.ToString("#") + "/" + playerMaxHealth.ToString();
        float totalBleed = time / 60f;
        UpdateHealing();
        UpdateLifeSteal();
        UpdateBattleStartHits();
        playerMaxHealth = (playerMaxHealthBase + playerWeapon.healthBase + playerArmor.healthBase + playerMisc.healthBase + 
        activePlayerConsumable1.healthBase + activePlayerConsumable2.healthBase + activePlayerConsumable3.healthBase) * playerHealthMultiplier * playerWeapon.healthMultiplier * playerArmor.healthMultiplier * playerMisc.healthMultiplier * 
        activePlayerConsumable1.healthMultiplier * activePlayerConsumable2.healthMultiplier * activePlayerConsumable3.healthMultiplier;
        playerHealthBar.GetComponent<HealthBar>().SetMaxHealth(playerMaxHealth);
        playerHealthText.GetComponent<TMP_Text>().text = playerCurrentHealth.ToString("#") + "/" + playerMaxHealth.ToString();
        
        // For example, Rusty Short Sword (+0.5) with Potion of Feriocity I (1.5x) running gives (1
        // + 0.5) × 1.5 = 2.25.
        playerDamage = (playerDamageBase + playerWeapon.damageBase + playerArmor.damageBase + playerMisc.damageBase +
        activePlayerConsumable1.damageBase + activePlayerConsumable2.damageBase + activePlayerConsumable3.damageBase) * playerDamageMultiplier * playerWeapon.damageMultiplier * playerArmor.damageMultiplier * playerMisc.damageMultiplier * 
        activePlayerConsumable1.damageMultiplier * activePlayerConsumable2.damageMultiplier * activePlayerConsumable3.damageMultiplier;
        // Base defense is 0, so defense multipliers only matter once armor or another item adds a
        // base.
        playerDefense = (playerDefenseBase + playerWeapon.defenseBase + playerArmor.defenseBase + playerMisc.defenseBase + 
        activePlayerConsumable1.defenseBase + activePlayerConsumable2.defenseBase + activePlayerConsumable3.defenseBase) * playerDefenseMultiplier * playerWeapon.defenseMultiplier * playerArmor.defenseMultiplier * playerMisc.defenseMultiplier * 
        activePlayerConsumable1.defenseMultiplier * activePlayerConsumable2.defenseMultiplier * activePlayerConsumable3.defenseMultiplier;
        playerAttackSpeed = playerAttackSpeedBase * playerAttackSpeedMultiplier * playerWeapon.attackSpeedMultiplier * playerArmor.attackSpeedMultiplier * playerMisc.attackSpeedMultiplier * 
        activePlayerConsumable1.attackSpeedMultiplier * activePlayerConsumable2.attackSpeedMultiplier * activePlayerConsumable3.attackSpeedMultiplier;
        
        // Only running potions get a countdown label; ConsumableExpiration restores the plain
        // label when one ends.
        if(activePlayerConsumable1 != empty)
        {
            consumableText1.GetComponent<TMP_Text>().text = "Item 1\n" + playerConsumableRemainingDuration1.ToString("0.0") + "s";
        }
        if(activePlayerConsumable2 != empty)
        {
            consumableText2.GetComponent<TMP_Text>().text = "Item 2\n" + playerConsumableRemainingDuration2.ToString("0.0") + "s";
        }
        if(activePlayerConsumable3 != empty)
        {
            consumableText3.GetComponent<TMP_Text>().text = "Item 3\n" + playerConsumableRemainingDuration3.ToString("0.0") + "s";
        }
        // Net health change per second is the healing rate minus the bleed. Healing 1 at time 90
        // gives 1 - 1.5, shown as "Health: -0.5hp/s"; the sign is written by hand, and Abs keeps
        // it from appearing twice.
        if(playerHealing - totalBleed >= 0)
        {
            healthChangeText.GetComponent<TMP_Text>().text = "Health: +" + (playerHealing - totalBleed).ToString("0.0") + "hp/s";
        }
        else
        {
            healthChangeText.GetComponent<TMP_Text>().text = "Health: -" + (Mathf.Abs(playerHealing - totalBleed)).ToString("0.0") + "hp/s";
        }
        attackText.GetComponent<TMP_Text>().text = "Attack: " + playerDamage.ToString();
        defenseText.GetComponent<TMP_Text>().text = "Defense: " + playerDefense.ToString();
        // Shown as a multiple of the base speed, so 256 / 128 displays 2.
        attackSpeedText.GetComponent<TMP_Text>().text = "Attack Speed: " + (playerAttackSpeed / playerAttackSpeedBase).ToString("#");
        moneyText.GetComponent<TMP_Text>().text = "Money: " + money.ToString("0") + "g";
        expText.GetComponent<TMP_Text>().text = "EXP: " + experience.ToString() + "/" + experienceForNextLevel.ToString();
        multiplierText.GetComponent<TMP_Text>().text = "Multiplier: " + multiMultiplier.ToString();
    }

    /// <summary>
    /// Per-second healing rate, used by Bleed (a tenth per tick), by the stat panel and by the
    /// tooltip.
    /// </summary>
    public void UpdateHealing()
    {
        playerHealing = (playerHealingBase + playerWeapon.healingBase + playerArmor.healingBase + playerMisc.healingBase +
        activePlayerConsumable1.healingBase + activePlayerConsumable2.healingBase + activePlayerConsumable3.healingBase) * playerHealingMultiplier * playerWeapon.healingMultiplier * playerArmor.healingMultiplier * playerMisc.healingMultiplier * 
        activePlayerConsumable1.healingMultiplier * activePlayerConsumable2.healingMultiplier * activePlayerConsumable3.healingMultiplier;
    }

    /// <summary>
    /// Life steal total scaled by both the life-steal and the healing multipliers, stored in
    /// playerLifeSteal.
    /// </summary>
    public void UpdateLifeSteal()
    {
        playerLifeSteal = (playerLifeStealBase + playerWeapon.lifeStealBase + playerArmor.lifeStealBase + playerMisc.lifeStealBase +
        activePlayerConsumable1.lifeStealBase + activePlayerConsumable2.lifeStealBase + activePlayerConsumable3.lifeStealBase) * playerLifeStealMultiplier * playerWeapon.lifeStealMultiplier * playerArmor.lifeStealMultiplier * playerMisc.lifeStealMultiplier * 
        activePlayerConsumable1.lifeStealMultiplier * activePlayerConsumable2.lifeStealMultiplier * activePlayerConsumable3.lifeStealMultiplier * playerHealingMultiplier * playerWeapon.healingMultiplier * playerArmor.healingMultiplier * playerMisc.healingMultiplier * 
        activePlayerConsumable1.healingMultiplier * activePlayerConsumable2.healingMultiplier * activePlayerConsumable3.healingMultiplier;
    }

    /// <summary>
    /// A plain sum with no multipliers; Battle subtracts the total from its first loop counter.
    /// </summary>
    public void UpdateBattleStartHits()
    {
        playerBattleStartHits = playerBattleStartHitsBase + playerWeapon.battleStartHits + playerArmor.battleStartHits + playerMisc.battleStartHits +
        activePlayerConsumable1.battleStartHits + activePlayerConsumable2.battleStartHits + activePlayerConsumable3.battleStartHits;
    }

    /// <summary>
    /// Money gained = (profit + every flat moneyBase) × every money multiplier × multiMultiplier.
    /// It replaces the left notification text and returns the amount for greed healing. With Cloth
    /// Helm after three wins, a treasure gives (1 + 1) × 4 = 8.
    /// </summary>
    public float AddMoney(float profit, bool isTreasure)
    {
        float moneyProfit = (profit + moneyBase + playerWeapon.moneyBase + playerArmor.moneyBase + playerMisc.moneyBase +
        activePlayerConsumable1.moneyBase + activePlayerConsumable2.moneyBase + activePlayerConsumable3.moneyBase) * moneyMultiplier * playerWeapon.moneyMultiplier * playerArmor.moneyMultiplier * playerMisc.moneyMultiplier * 
        activePlayerConsumable1.moneyMultiplier * activePlayerConsumable2.moneyMultiplier * activePlayerConsumable3.moneyMultiplier * multiMultiplier;
        leftNotificationText.GetComponent<TMP_Text>().text = "Gained " + moneyProfit.ToString("0") + "g!";
        leftNotificationText.SetActive(true);
        // Stops a pending hide from an earlier treasure hit so it cannot close this new message
        // early.
        CancelInvoke("ResetLeftNotificationText");
        money += moneyProfit;
        moneyText.GetComponent<TMP_Text>().text = "Money: " + money.ToString("0") + "g";
        // Only treasure money schedules its own hide after 2 s; battle rewards stay up until
        // ContinueAfterBattle.
        if(isTreasure)
        {
            Invoke("ResetLeftNotificationText", 2);
        }
        return moneyProfit;
    }

    /// <summary>
    /// Scales the gain by experienceMultiplier and multiMultiplier, appends a line to the
    /// notification, applies any level-ups and returns the amount for greed healing.
    /// </summary>
    public float AddEXP(float e)
    {
        float expProfit = e * experienceMultiplier * multiMultiplier;
        // Appends rather than replaces, so it must run after AddMoney has set the first line.
        leftNotificationText.GetComponent<TMP_Text>().text += "\nGained " + expProfit.ToString("0") + " EXP!";
        experience += expProfit;
        // A loop, so one large gain can pass several levels, and the cost doubles each time. With
        // 8 of 10 plus 25, that is 33: a level up leaves 23 of 20, another leaves 3 of 40.
        while(experience >= experienceForNextLevel)
        {
            experience -= experienceForNextLevel;
            experienceForNextLevel *= 2;
            LevelUp();
        }
        expText.GetComponent<TMP_Text>().text = "EXP: " + experience.ToString("0") + "/" + experienceForNextLevel.ToString();
        return expProfit;
    }

    /// <summary>
    /// Changes only the level number and its label; no stat in this class reads playerLevel.
    /// </summary>
    public void LevelUp()
    {
        playerLevel++;
        levelText.GetComponent<TMP_Text>().text = playerLevel.ToString();
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the string calls in bombExplosion and
    /// AddMoney.
    /// </summary>
    public void ResetLeftNotificationText()
    {
        leftNotificationText.SetActive(false);
    }

    /// <summary>
    /// A realtime wait, so the message still clears while timeScale is 0, which is exactly when the
    /// potion refusal appears.
    /// </summary>
    IEnumerator ResetBoardNotificationText()
    {
        yield return new WaitForSecondsRealtime(2);
        boardNotificationText.SetActive(false);
    }

    /// <summary>
    /// Stopping scaled time halts physics, Bleed and scaled coroutines; the quit and restart
    /// buttons are the only way on.
    /// </summary>
    public void GameEnd()
    {
        Time.timeScale = 0f;
        quitButton.SetActive(true);
        restartButton.SetActive(true);
    }

    /// <summary>
    /// Sets up one run and starts it. The order matters, because later calls read what earlier ones
    /// build.
    /// </summary>
    public void GameStart()
    {
        startButton.SetActive(false);
        // Instantiate replaces the prefab reference with the spawned ball, so FixedUpdate's
        // velocity reads follow the live ball.
        ball = Instantiate(ball, startPos, Quaternion.identity);
        // playerMaxHealth still holds its initial 100 here, matching the literal values given to
        // the bar.
        playerCurrentHealth = playerMaxHealth;
        playerHealthBar.GetComponent<HealthBar>().SetMaxHealth(100);
        playerHealthBar.GetComponent<HealthBar>().SetHealth(100);
        // Enemies come first because InitializeEnemies also starts the three Respawn coroutines.
        // The items and empty slots must exist before UpdateStats and Bleed, which read every
        // slot.
        InitializeEnemies();
        InitializeEquipment();
        InitializeConsumables();
        // The treasure and bomb appear after 3 s of scaled time.
        StartCoroutine(InitializeBoard());
        UpdateStats();
        // Starts the 0.1 s health tick at once. canPlay is set last so FixedUpdate only runs once
        // everything is built.
        InvokeRepeating("Bleed", 0, 0.1f);
        canPlay = true;
    }

    /// <summary>
    /// Makes Update rebuild the healing tooltip each frame until HideTooltip.
    /// </summary>
    public void ShowHealingTooltip()
    {
        tooltipType = TooltipType.healing;
    }

    /// <summary>
    /// Clearing the mode first stops Update from showing the tooltip again on the next frame.
    /// </summary>
    public void HideTooltip()
    {
        tooltipType = TooltipType.none;
        Tooltip.HideTooltip_Static();
    }

    IEnumerator InitializeBoard()
    {
        yield return new WaitForSeconds(3f);
        treasure.SetActive(true);
        bomb.SetActive(true);
    }
    
    /// <summary>
    /// Hides the equipment shop for 15 scaled seconds after a visit, then shows it again.
    /// </summary>
    IEnumerator RespawnEquipmentShop()
    {
        equipmentShop.SetActive(false);
        yield return new WaitForSeconds(15f);
        equipmentShop.SetActive(true);
    }
    
    /// <summary>
    /// Same 15 s closure for the consumable shop.
    /// </summary>
    IEnumerator RespawnConsumableShop()
    {
        consumableShop.SetActive(false);
        yield return new WaitForSeconds(15f);
        consumableShop.SetActive(true);
    }

    /// <summary>
    /// Constructor stats in order: health, damage, attackSpeed, expDrop, moneyDrop. The frame
    /// arguments go down a/b, right a/b, up a/b, left a/b into spriteA to spriteH, the order
    /// FixedUpdate's quadrant checks rely on. List index must equal resource number minus one for
    /// EnemyFinder.
    /// </summary>
    public void InitializeEnemies()
    {
        enemies.Add(new Enemy(5, 1, 128, 1, 10, Resources.Load<Sprite>("enemies/enemy1"), Resources.Load<Sprite>("enemies/enemyDown1a"), 
        Resources.Load<Sprite>("enemies/enemyDown1b"), Resources.Load<Sprite>("enemies/enemyRight1a"), Resources.Load<Sprite>("enemies/enemyRight1b"), 
        Resources.Load<Sprite>("enemies/enemyUp1a"), Resources.Load<Sprite>("enemies/enemyUp1b"), Resources.Load<Sprite>("enemies/enemyLeft1a"), 
        Resources.Load<Sprite>("enemies/enemyLeft1b")));
        enemies.Add(new Enemy(10, 3, 128, 3, 15, Resources.Load<Sprite>("enemies/enemy2"), Resources.Load<Sprite>("enemies/enemyDown2a"), 
        Resources.Load<Sprite>("enemies/enemyDown2b"), Resources.Load<Sprite>("enemies/enemyRight2a"), Resources.Load<Sprite>("enemies/enemyRight2b"), 
        Resources.Load<Sprite>("enemies/enemyUp2a"), Resources.Load<Sprite>("enemies/enemyUp2b"), Resources.Load<Sprite>("enemies/enemyLeft2a"), 
        Resources.Load<Sprite>("enemies/enemyLeft2b")));
        // enemy3 attacks at 256, twice the base player speed, so without speed items it strikes
        // twice for each player hit.
        enemies.Add(new Enemy(30, 9, 256, 7, 40, Resources.Load<Sprite>("enemies/enemy3"), Resources.Load<Sprite>("enemies/enemyDown3a"), 
        Resources.Load<Sprite>("enemies/enemyDown3b"), Resources.Load<Sprite>("enemies/enemyRight3a"), Resources.Load<Sprite>("enemies/enemyRight3b"), 
        Resources.Load<Sprite>("enemies/enemyUp3a"), Resources.Load<Sprite>("enemies/enemyUp3b"), Resources.Load<Sprite>("enemies/enemyLeft3a"), 
        Resources.Load<Sprite>("enemies/enemyLeft3b")));
        
        // The first enemies appear after 3 to 5 s. With time near 0 the difficulty value is under
        // 30, so all three start as enemy1.
        StartCoroutine(Respawn(boardEnemyImage1));
        StartCoroutine(Respawn(boardEnemyImage2));
        StartCoroutine(Respawn(boardEnemyImage3));
    }

    /// <summary>
    /// Empties every held and active potion slot, then fills the consumable shop list with four
    /// potions in the order ItemShop's indices 0 to 3 expect.
    /// </summary>
    public void InitializeConsumables()
    {
        playerConsumable1 = empty;
        playerConsumable2 = empty;
        playerConsumable3 = empty;
        activePlayerConsumable1 = empty;
        activePlayerConsumable2 = empty;
        activePlayerConsumable3 = empty;
        // 1.5x attack and +1 life steal on each hit, for 30 s once started.
        consumables.Add(Item.Create(healingBase: 0f, damageMultiplier: 1.5f, lifeStealBase: 1, duration: 30f, cost: 15, name: "Potion of Feriocity I", 
        effectDescription: "Type: Potion\nCost: 15g\n\nAttack: 1.5x\nLife Steal: +1hp\nDuration: 30s", description: "life steal occurs for each attack", 
        type: EquipmentType.consumable, sprite: Resources.Load<Sprite>("consumable/potion1h")));
        // Healing 1 per second through Bleed, +25 max health and 1.5x defense for 30 s.
        consumables.Add(Item.Create(healingBase: 1f, defenseMultiplier: 1.5f, healthBase: 25, duration: 30, cost: 20, 
        name: "Potion of Pacificity I", effectDescription: "Type: Potion\nCost: 20g\n\nHealing: 1/s\nMax Health: +25hp\nDefense: 1.5x\nDuration: 30s", 
        description: "healing occurs over the duration", type: EquipmentType.consumable, sprite: Resources.Load<Sprite>("consumable/potion1d")));
        // adventureMultiplier 1 turns ball speed into healing in FixedUpdate, and attack speed
        // doubles, for 15 s.
        consumables.Add(Item.Create(damageMultiplier: 1f, attackSpeedMultiplier: 2, adventureMultiplier: 1f, duration: 15f,
        cost: 25, name: "Potion of Adventure I", effectDescription: "Type: Potion\nCost: 25g\n\nHealing: 1x*\nAttack Speed: 2x\nDuration: 15s", 
        description: "healing occurs based on distance traveled", type: EquipmentType.consumable, sprite: Resources.Load<Sprite>("consumable/potion1s")));
        // Negative bases take 1 off attack and defense and attack speed is halved; greedMultiplier
        // 1 heals by each battle's profit.
        consumables.Add(Item.Create(defenseBase: -1f, attackSpeedMultiplier: 0.5f, expBase: 5f, damageBase: -1f, greedMultiplier: 1f, 
        duration: 30f, cost: 35, name: "Potion of Greed I", effectDescription: "Type: Potion\nCost: 35g\n\nAttack: -1\nDefense: -1\nAttack Speed: 1/2x\nHealing: 1x*\nGold: 1.5x\nExperience: +5\nDuration: 30s", 
        description: "healing occurs for each\ngold/experience gained", type: EquipmentType.consumable, sprite: Resources.Load<Sprite>("consumable/potion1g")));
    }

    /// <summary>
    /// Clears the three equipment slots to empty and fills the equipment list with exactly the six
    /// entries ItemShop's indices 0 to 5 expect.
    /// </summary>
    public void InitializeEquipment()
    {
        playerWeapon = empty;
        playerArmor = empty;
        playerMisc = empty;
        // +0.5 attack, giving 1.5 with no other items.
        equipment.Add(Item.Create(damageBase: 0.5f, name: "Rusty Short Sword", 
        effectDescription: "Type: Weapon\nCost: 10g\n\nAttack: 0.5\nAttack Speed: 1", description: "metal and slimey ooze don't work well together",
        cost: 10, type: EquipmentType.weapon, sprite: Resources.Load<Sprite>("equipment/sword1")));
        equipment.Add(Item.Create(defenseBase: 0.5f, name: "Flimsy Sandals", 
        effectDescription: "Type: Armor\nCost: 15g\n\nArmor: 0.5", cost: 15, type: EquipmentType.armor, sprite: Resources.Load<Sprite>("equipment/armor1")));
        equipment.Add(Item.Create(healthBase: 50f, name: "Mochi Donut", 
        effectDescription: "Type: Misc\nCost: 15g\n\nMax Health: +50hp", description: "the voices in your walls\ntell you to wear it as a bracelet",
        cost: 15, type: EquipmentType.misc, sprite: Resources.Load<Sprite>("equipment/misc1")));
        // 1.25 attack at double speed, so two hits per round against enemies 1 and 2.
        equipment.Add(Item.Create(damageBase: 0.25f, attackSpeedMultiplier: 2, name: "Blunt Dagger",
        effectDescription: "Type: Weapon\nCost: 25g\n\nAttack: 0.25\nAttack Speed: 2", description: "not rollable or smokeable", cost: 25,
        type: EquipmentType.weapon, sprite: Resources.Load<Sprite>("equipment/dagger1")));
        // Trades speed for damage: 8 attack at 32 attack speed before other items.
        equipment.Add(Item.Create(damageBase: 7f, attackSpeedMultiplier: 0.25f, name: "Club",
        effectDescription: "Type: Weapon\nCost: 30g\n\nAttack: 7\nAttack Speed: 0.25", description: "this one reminds you of your time in prison", cost: 30,
        type: EquipmentType.weapon, sprite: Resources.Load<Sprite>("equipment/axe1")));
        // moneyBase adds 1 to every AddMoney gain before the multipliers, treasure included.
        equipment.Add(Item.Create(defenseBase: 1, moneyBase: 1, name: "Cloth Helm",
        effectDescription: "Type: Armor\nCost: 40g\n\nArmor: 1\nAll Gold Drops: +1", description: "welcome to the hood", cost: 40, type: EquipmentType.armor,
        sprite: Resources.Load<Sprite>("equipment/armor2")));
    }

    /// <summary>
    /// Board-time health tick, run every 0.1 s by InvokeRepeating while play is unpaused.
    /// </summary>
    public void Bleed()
    {
        // UpdateStats runs first so playerHealing reflects the current slots, and again after so
        // the panel shows the new health.
        UpdateStats();
        // A tenth of the per-second bleed and healing, since this runs every 0.1 s. At time 60
        // with no healing each tick costs 0.1 (1 hp/s); at time 300 it costs 0.5 (5 hp/s).
        playerCurrentHealth -= time / 600f;
        playerCurrentHealth += playerHealing / 10f;
        playerCurrentHealth = Mathf.Min(playerMaxHealth, playerCurrentHealth);
        UpdateStats();
        // Death check for board time; battles check their own.
        if (playerCurrentHealth <= 0)
        {
            GameEnd();
        }
    }

    public void BleedHelper()
    {
    }

    /// <summary>
    /// Starts a potion in the given slot and ends it after `duration` scaled seconds, refreshing
    /// stats at the end.
    /// </summary>
    IEnumerator ConsumableExpiration(int consumableId, float duration)
    {
        // Any id other than 1 or 2 goes to slot 3.
        if(consumableId == 1)
        {
            playerConsumableRemainingDuration1 = duration;
            activePlayerConsumable1 = playerConsumable1;
        }
        else if(consumableId == 2)
        {
            playerConsumableRemainingDuration2 = duration;
            activePlayerConsumable2 = playerConsumable2;
        }
        else
        {
            playerConsumableRemainingDuration3 = duration;
            activePlayerConsumable3 = playerConsumable3;
        }
        // A scaled wait, so time paused at timeScale 0 does not count toward the potion's
        // duration, which matches the FixedUpdate countdown.
        yield return new WaitForSeconds(duration);
        if (consumableId == 1)
        {
            // The potion is used up. The held field is freed only now, so a running potion keeps
            // its slot occupied for buying.
            playerConsumable1 = empty;
            activePlayerConsumable1 = empty;
            consumableText1.GetComponent<TMP_Text>().text = "Item 1";
            consumableImage1.GetComponent<SpriteRenderer>().sprite = null;
        }
        else if(consumableId == 2)
        {
            playerConsumable2 = empty;
            activePlayerConsumable2 = empty;
            consumableText2.GetComponent<TMP_Text>().text = "Item 2";
            consumableImage2.GetComponent<SpriteRenderer>().sprite = null;
        }
        else
        {
            playerConsumable3 = empty;
            activePlayerConsumable3 = empty;
            consumableText3.GetComponent<TMP_Text>().text = "Item 3";
            consumableImage3.GetComponent<SpriteRenderer>().sprite = null;
        }
        // Removes the expired potion's bonuses from every stat.
        UpdateStats();
    }

    public void GameQuit() 
    {
        Application.Quit();
    }

    /// <summary>
    /// Loads build index 0; Awake in the new scene resets the time scale that GameEnd left at 0.
    /// </summary>
    public void GameRestart()
    {
        SceneManager.LoadScene(0);
    }
}
