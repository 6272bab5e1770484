/*
 * Loads the game's tabular data and turns it into lookups used elsewhere in the game. On Awake,
 * each bundled CSV under the Resources CSV folder is copied into a csv directory under the
 * persistent data path, either every time or only when the file is missing, depending on
 * _overwrite. Reload then fills one row list per table from CsvReaderX and builds the scoring,
 * tactic and commander dictionaries from those rows. The query methods read those lists to build
 * cards, abilities, decks, dialog, random picks and XP levels, so they depend on Reload having run
 * first. The Csv subclasses at the end are plain string-field row shapes, and every numeric
 * conversion happens in CsvMgr.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using LumenWorks.Framework.IO.Csv;
using UnityEngine;

/// <summary>
/// A MonoBehaviour, so Unity calls Awake; all queries below read the lists that Reload assigns
/// there.
/// </summary>
public class CsvMgr : MonoBehaviour {
    
    //singleton instance
    private static CsvMgr _instance;
    
    /// <summary>
    /// Becomes true at the end of Reload, after the lists and the three dictionaries are built, so
    /// callers can poll isReady before querying. Nothing in this class sets it back to false.
    /// </summary>
    private bool _isReady = false;
    
    public bool isReady {
        get { return _isReady; }
    }
    
    // if true, force overwrite the CSV's from data in the app init.
    [SerializeField] 
    private bool _overwrite = true;
    
    /// <summary>
    /// Each row list is swapped for a new list on every Reload, so a caller holding the reference
    /// from an earlier getter call keeps the old rows.
    /// </summary>
    private List<ICsv> _cards;
    public List<ICsv> cards {
        get { return _cards; }
    }
    
    private List<ICsv> _abilities;
    public List<ICsv> abilities {
        get { return _abilities; }
    }

    private List<ICsv> _dialog;
    public List<ICsv> dialog {
        get { return _dialog; }
    }
    
    private List<ICsv> _decks;
    public List<ICsv> decks {
        get { return _decks; }
    }
    
    private List<ICsv> _tactics;
    public List<ICsv> tactics {
        get { return _tactics; }
    }
    
    private List<ICsv> _commanders;
    public List<ICsv> commanders {
        get { return _commanders; }
    }
    
    private List<ICsv> _levels;
    public List<ICsv> levels {
        get { return _levels; }
    }
    
    private List<ICsv> _scoring;
    public List<ICsv> scoring {
        get { return _scoring; }
    }
    
    private List<ICsv> _numbers;
    public List<ICsv> numbers {
        get { return _numbers; }
    }
    
    /// <summary>
    /// Maps a tactic name to a two-entry dictionary keyed "small_card" and "big_card". Reload adds
    /// or overwrites entries but never clears them, so names dropped from the CSV stay until the
    /// setter replaces the whole dictionary.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> _tacticDict = new Dictionary<string, Dictionary<string, string>>();
    public Dictionary<string, Dictionary<string, string>> tacticDict {
        get { return _tacticDict; }
        set { _tacticDict = value; }
    }
    
    /// <summary>
    /// Maps a scoring event name to its parsed amount. Like the other dictionaries, Reload updates
    /// it in place without clearing it.
    /// </summary>
    private Dictionary<string, float> _scoreAmountDict = new Dictionary<string, float>();
    public Dictionary<string, float> scoreAmountDict {
        get { return _scoreAmountDict; }
        set { _scoreAmountDict = value; }
    }

    /// <summary>
    /// One CommanderInfo per EnemyCommander value, built in Reload. A later row that resolves to
    /// the same key replaces the earlier one.
    /// </summary>
    private Dictionary<EnemyCommander, CommanderInfo> _commanderDict = new Dictionary<EnemyCommander, CommanderInfo>();
    public Dictionary<EnemyCommander, CommanderInfo> commanderDict {
        get { return _commanderDict; }
        set { _commanderDict = value; }
    }
    
    /// <summary>
    /// Working subset of _dialog used by GetDialog and UseDialog so that quotes are handed out
    /// until they are used up before any of them repeats. It is not touched by Reload.
    /// </summary>
    private List<ICsv> _dialogPool = new List<ICsv>();
    public List<ICsv> dialogPool {
        get { return _dialogPool; }
    }

    //reload all the CSVs
    public void Awake() {
        // fancy copy file magic
        if(!Directory.Exists(Application.persistentDataPath+"/csv/")) {
            // StreamWriter does not create missing folders, so the csv directory must exist before
            // any CopyCSV call writes into it.
            Directory.CreateDirectory(Application.persistentDataPath+"/csv/");
        }
        // Every target lives in the same csv folder and has the same base name as its Resources
        // asset, for example CSV/cards goes to csv/cards.csv.
        string toPathCards = Application.persistentDataPath+"/csv/cards.csv";
        string toPathAbilities = Application.persistentDataPath+"/csv/abilities.csv";
        string toPathDialog = Application.persistentDataPath+"/csv/dialog.csv";
        string toPathDecks = Application.persistentDataPath+"/csv/decks.csv";
        string toPathTactics = Application.persistentDataPath+"/csv/tactics.csv";
        string toPathCommanders = Application.persistentDataPath+"/csv/commanders.csv";
        string toPathLevels = Application.persistentDataPath+"/csv/levels.csv";
        string toPathScoring = Application.persistentDataPath+"/csv/scoring.csv";
        string toPathNumbers = Application.persistentDataPath+"/csv/numbers.csv";
        
        // When _overwrite is true every file is recopied on each start, so edits made on the
        // device are lost. When it is false, only missing files are copied and existing ones are
        // kept.
        if(_overwrite || !File.Exists(toPathCards)) {
            CopyCSV ("CSV/cards", toPathCards);
        }
        
        if(_overwrite || !File.Exists(toPathAbilities)) {
            CopyCSV ("CSV/abilities", toPathAbilities);
        }
        
        if(_overwrite || !File.Exists(toPathDialog)) {
            CopyCSV ("CSV/dialog", toPathDialog);
            
        }
        
        if(_overwrite || !File.Exists(toPathDecks)) {
            CopyCSV ("CSV/decks", toPathDecks);
        }
        
        if(_overwrite || !File.Exists(toPathTactics)) {
            CopyCSV ("CSV/tactics", toPathTactics);
        }
        
        if(_overwrite || !File.Exists(toPathCommanders)) {
            CopyCSV ("CSV/commanders", toPathCommanders);
        }
        
        if(_overwrite || !File.Exists(toPathLevels)) {
            CopyCSV ("CSV/levels", toPathLevels);
        }
        
        if(_overwrite || !File.Exists(toPathScoring)) {
            CopyCSV ("CSV/scoring", toPathScoring);
        }
        
        if(_overwrite || !File.Exists(toPathNumbers)) {
            CopyCSV ("CSV/numbers", toPathNumbers);
        }
        
        // Reload runs only after all the copies, so the copy step is finished before any table is
        // read.
        Reload();
    }
    
    /// <summary>
    /// Rebuilds every row list and then the derived dictionaries. Scoring and commander lookups
    /// depend on _scoring and _commanders being assigned first, and _isReady is set last.
    /// </summary>
    public void Reload() {
        _cards = CsvReaderX.GetCsvCardsArray();
        _abilities = CsvReaderX.GetCsvAbilitiesArray();
        _dialog = CsvReaderX.GetCsvDialogArray();
        _decks =  CsvReaderX.GetCsvDecksArray();
        _tactics =  CsvReaderX.GetCsvTacticsArray();
        _commanders =  CsvReaderX.GetCsvCommandersArray();
        _levels =  CsvReaderX.GetCsvLevelsArray();
        _scoring =  CsvReaderX.GetCsvScoringArray();
        _numbers =  CsvReaderX.GetCsvNumberArray();
        
        // Rows whose event name or amount is null or only whitespace are skipped. Duplicate event
        // names keep the last row's amount.
        foreach (CsvScoring item in _scoring) {
            if (item.event_name != null && 
                !item.event_name.Trim().Equals(string.Empty) &&
                item.amount != null && 
                !item.amount.Trim().Equals(string.Empty)) {
                
                    // TryParse leaves n at 0 on failure, so an amount like "abc" is stored as 0
                    // instead of skipping the row.
                    float n = 0;
                    float.TryParse(item.amount, out n);
                    _scoreAmountDict[item.event_name] = n;
            }
        }
        
        // Every tactic row is stored, even one with a null or empty name. A repeated name keeps
        // the last row's card texts.
        foreach (CsvTactic tactic in _tactics) {
            Dictionary<string, string> myTempDict = new Dictionary<string, string>();
            myTempDict["small_card"] = tactic.small_card;
            myTempDict["big_card"] = tactic.big_card;
            _tacticDict[tactic.name] = myTempDict;
        }
        
        // Each commander row becomes a CommanderInfo. Fields whose conversion throws keep whatever
        // value CommanderInfo starts with.
        foreach (CsvCommander commander in _commanders) {
            CommanderInfo myTempInfo = new CommanderInfo();
            myTempInfo.name = commander.name;
            
            // Names must match exactly, including case and spacing. An unmatched name leaves
            // enemyCommander at its initial value, so several unmatched rows would overwrite each
            // other under that one key.
            switch (commander.name) {
                case "SGT SLAM":
                    myTempInfo.enemyCommander = EnemyCommander.SgtSlam;
                    break;
                
                case "FANCYBOT":
                    myTempInfo.enemyCommander = EnemyCommander.Fancybot;
                    break;

                case "STARDOG":
                    myTempInfo.enemyCommander = EnemyCommander.Stardog;
                    break;

                case "CPL KRAK":
                    myTempInfo.enemyCommander = EnemyCommander.CplKrak;
                    break;

                case "CYTOSINOR":
                    myTempInfo.enemyCommander = EnemyCommander.Cytosinor;
                    break;

                case "SGT BLOK":
                    myTempInfo.enemyCommander = EnemyCommander.SgtBlok;
                    break;

                case "COSBLAST":
                    myTempInfo.enemyCommander = EnemyCommander.Cosblast;
                    break;

                case "URACILLON":
                    myTempInfo.enemyCommander = EnemyCommander.Uracillon;
                    break;

                case "HATE BIT":
                    myTempInfo.enemyCommander = EnemyCommander.HateBit;
                    break;
                    
                case "SHADOW NERD":
                    myTempInfo.enemyCommander = EnemyCommander.ShadowNerd;
                    break;

                default:
                    break;
            }
            
            
            
            // Convert.ToInt32 returns 0 for a null string but throws on an empty or non-numeric
            // cell. The empty catch then leaves the field unchanged.
            try {

                myTempInfo.level = Convert.ToInt32(commander.level);

            } catch { }

            try {

                myTempInfo.hp = Convert.ToInt32(commander.hp);

            } catch { }

            try {

                myTempInfo.handSize = Convert.ToInt32(commander.hand_size);

            } catch { }


            // Columns meta_t1 to meta_t9 fill meta slots 0 to 8 in order. Each slot is tried
            // separately, so one bad cell does not stop the rest.
            try {

                myTempInfo.meta[0] = Convert.ToInt32(commander.meta_t1);
            } catch { }


            try {

                myTempInfo.meta[1] = Convert.ToInt32(commander.meta_t2);
            } catch { }


            try {

                myTempInfo.meta[2] = Convert.ToInt32(commander.meta_t3);
            } catch { }

            
            try {

                myTempInfo.meta[3] = Convert.ToInt32(commander.meta_t4);
            } catch { }


            try {

                myTempInfo.meta[4] = Convert.ToInt32(commander.meta_t5);
            } catch { }


            try {

                myTempInfo.meta[5] = Convert.ToInt32(commander.meta_t6);
            } catch { }


            try {

                myTempInfo.meta[6] = Convert.ToInt32(commander.meta_t7);
            } catch { }


            try {

                myTempInfo.meta[7] = Convert.ToInt32(commander.meta_t8);
            } catch { }


            try {

                myTempInfo.meta[8] = Convert.ToInt32(commander.meta_t9);
            } catch { }

            // The dictionary key is the enum value resolved above, not the commander name.
            _commanderDict[myTempInfo.enemyCommander] = myTempInfo;
        }
        
        // Set only if every earlier step finished without throwing.
        _isReady = true;
    }
    
    //this function takes the CSV in the /Resources/CSV folder and copies it 
    //to the persistent data path of the app (phone storage).
    public void CopyCSV(string fromResourcePath, string toPersistentDataPath)
    {
        // Resources paths are relative to a Resources folder and omit the file extension, as in
        // "CSV/cards". The asset's whole text is written out as is.
        var loadedCsv = Resources.Load(fromResourcePath) as TextAsset;
        // This StreamWriter constructor creates the file or truncates an existing one, and the
        // using block flushes and closes it.
        using (var sw = new StreamWriter(toPersistentDataPath)) {
            sw.Write(loadedCsv.text);
        }
    }
    
    // returns simplified card object from the CSV
    public Card GetCard(string cardName) {
        // Scans rows in CSV order and builds a Card from the first row whose trimmed name or
        // trimmed code equals the trimmed argument, so both "ABC " and "ABC" match a row coded
        // "ABC". It returns null when no row matches.
        foreach (CsvCard item in _cards) {
            if (((item.name.Trim() == cardName.Trim() || item.code.Trim() == cardName.Trim()))) {
                
                // A fresh Card is built on each call, so changes a caller makes to it do not
                // affect later lookups.
                Card myCard = new Card();
                
                //basic stats
                myCard.code = item.code;
                myCard.cardName = item.name;
                myCard.cardDisplayName = item.name;
                myCard.tacticTextSmall = string.Empty;
                myCard.tacticTextBig = string.Empty;
                myCard.cost = 0;
                // Each numeric field is first set to 0 and then overwritten only if the conversion
                // succeeds, so an empty or bad cell gives 0.
                try {
                    myCard.cost = Convert.ToInt32(item.cost);

                } catch {
                }
                
                myCard.metaCost = 0;
                try {
                    myCard.metaCost = Convert.ToInt32(item.meta_cost);

                } catch {
                }
                
                // Enum.Parse is case-sensitive here, so the cell must spell a HandPriority member
                // exactly; any failure leaves None.
                myCard.handPriority = AI.HandPriority.None;
                try {
                    myCard.handPriority = (AI.HandPriority)Enum.Parse(typeof(AI.HandPriority), item.hand_priority);
                } catch {
                }
                
                // parse lane priorities 
                // parse in the following manner:
                // "DEPLOY=RANDOM,SYNDICATE| ATTACK=WEAK,OFFENSE "
                
                if (!item.lane_priorities.Equals(string.Empty)) {
                    // The outer split on '|' makes one dictionary per group, and within a group
                    // each ','-separated entry is NAME or NAME=PARAM. For the sample above this
                    // gives two dictionaries: {DEPLOY:"RANDOM", SYNDICATE:""} and {ATTACK:"WEAK",
                    // OFFENSE:""}, provided each name parses.
                    List<string> orLanePriorities_VersatileStringList = new List<string>(item.lane_priorities.Split('|'));
                    foreach (string lanePriorityList in orLanePriorities_VersatileStringList) {
                        Dictionary<AI.LanePriority, string> temp_lanePrioritiy = new Dictionary<AI.LanePriority, string>();
                        string[] andLanePriorities_StringArray = lanePriorityList.Split(',');
                        foreach (string lanePriority in andLanePriorities_StringArray) {
                            // Only the first '=' pair counts. "A=B" stores B, a bare "A" stores an
                            // empty string, and "A=B=C" logs a warning and stores nothing.
                            string[] tokens = lanePriority.Split('=');
                            if (tokens.Length > 0) {
                                AI.LanePriority priority = AI.LanePriority.None;
                                try {
                    
                                    priority = (AI.LanePriority)Enum.Parse(typeof(AI.LanePriority), tokens[0]);
                                } catch {
                                }
                                if (priority != AI.LanePriority.None) {
                                    // A name that fails to parse or parses to None is skipped with
                                    // a warning, and the rest of the group is still processed.
                                    if (tokens.Length == 2) {
                                        temp_lanePrioritiy[priority] = tokens[1];
                                    } else if (tokens.Length == 1) {
                                        temp_lanePrioritiy[priority] = string.Empty;
                                    } else {
                                        Debug.LogWarning("could not parse lane priority enum: " + tokens[0]);
                                    }
                                    
                                } else {
                                    Debug.LogWarning("could not parse lane priority (\"" + lanePriority + "\") for card: " + item.name);
                                }
                            } else {
                                Debug.LogWarning("could not parse lane priority (\"" + lanePriority + "\") for card: " + item.name);
                            }
                        }
                        // Each group's dictionary is added even if every entry in it failed, so
                        // the number of groups always follows the '|' count.
                        myCard.lanePriorities.Add(temp_lanePrioritiy);
                    }
                }
                
                
                myCard.attackPoints = 0;
                try {
                    myCard.attackPoints = Convert.ToInt32(item.ap);

                } catch {
                }

                myCard.healthPoints = 0;
                try {
                    myCard.healthPoints = Convert.ToInt32(item.hp);

                } catch {
                }
                
                // maxHealthPoints is read from the same hp cell as healthPoints, so a new card
                // starts at full health.
                myCard.maxHealthPoints = 0;
                try {
                    myCard.maxHealthPoints = Convert.ToInt32(item.hp);

                } catch {
                }
                
                // Role, troop type, tactic target type and rarity all use exact, case-sensitive
                // matches on fixed strings, and unknown text leaves None.
                myCard.role = CardRole.None;
                switch (item.role) {
                    case "O":
                        myCard.role = CardRole.Offensive;
                        break;
                    
                    case "P":
                        myCard.role = CardRole.Push;
                        break;
                    
                    case "T":
                        myCard.role = CardRole.Tactic;
                        break;

                    default:
                        break;
                }
                
                myCard.troopType = Troop.Type.None;
                switch (item.type) {
                    case "Soldier":
                        myCard.troopType = Troop.Type.Soldier;
                        break;
                    
                    case "Mutate":
                        myCard.troopType = Troop.Type.Mutate;
                        break;
                    
                    case "Vehicle":
                        myCard.troopType = Troop.Type.Vehicle;
                        break;

                    case "Instant":
                        myCard.troopType = Troop.Type.Instant;
                        break;

                    case "Target Lane":
                        myCard.troopType = Troop.Type.TargetLane;
                        break;

                    case "All Lanes":
                        myCard.troopType = Troop.Type.AllLanes;
                        break;

                    default:
                        break;
                }
                
                
                myCard.tacticTargetType = TacticTargetType.None;
                switch (item.tactic_targets) {
                    case "All":
                        myCard.tacticTargetType = TacticTargetType.All;
                        break;
                    
                    case "Enemies":
                        myCard.tacticTargetType = TacticTargetType.Enemies;
                        break;
                    
                    case "Flying":
                        myCard.tacticTargetType = TacticTargetType.Flying;
                        break;

                    case "Friendlies":
                        myCard.tacticTargetType = TacticTargetType.Friendlies;
                        break;

                    case "Mutates":
                        myCard.tacticTargetType = TacticTargetType.Mutates;
                        break;

                    case "NonFlying":
                        myCard.tacticTargetType = TacticTargetType.NonFlying;
                        break;

                    default:
                        break;
                }



                //troop size
                myCard.troopSize = 0;
                
                try {
                    myCard.troopSize = Convert.ToInt32(item.size);

                } catch {
                }
                
                //rarity/season
                myCard.rarity = CardRarity.None;
                switch (item.rarity) {
                    case "C":
                        myCard.rarity = CardRarity.Common;
                        break;
                    
                    case "R":
                        myCard.rarity = CardRarity.Rare;
                        break;
                    
                    case "RR":
                        myCard.rarity = CardRarity.SuperRare;
                        break;
                    
                    default:
                        break;
                }
                
                
                // abilities
                string ability1Name = item.ability1;
                // The parameter stays -1 when the conversion throws, such as for an empty cell. A
                // null cell converts to 0 instead.
                int ability1Param = -1;
                try {
                    ability1Param = Convert.ToInt32(item.ability1param);
                } catch {
                }
                // An ability is added only when its name cell is non-empty, and ability1 is added
                // before ability2.
                if (!ability1Name.Equals(string.Empty)) {
                    myCard.AddAbility(ability1Name, ability1Param);
                }

                string ability2Name = item.ability2;
                int ability2Param = -1;
                try {
                    ability2Param = Convert.ToInt32(item.ability2param);
                } catch {
                }
                if (!ability2Name.Equals(string.Empty)) {
                    myCard.AddAbility(ability2Name, ability2Param);
                }

                
                // owner
                myCard.owner = item.owner;
                
                // Returns from inside the loop, so later rows with the same name or code are never
                // used.
                return myCard;
            }
        }
        // Reached only when no row matched.
        return null;
    }
    
    /// <summary>
    /// Builds full Card objects for every row whose owner equals ownerName exactly, in CSV order.
    /// </summary>
    public List<Card> GetCardsByOwner(string ownerName) {
        
        List<Card> myList = new List<Card>();
        
        foreach (CsvCard item in _cards) {
            if (item.owner == ownerName) {
                // Looks the card up again by name through GetCard, so two rows sharing a name both
                // resolve to the first matching row.
                myList.Add(GetCard(item.name));
            }
        }
        
        return myList;
    }
    
    
    /// <summary>
    /// Same owner filter as GetCardsByOwner but returns only raw names, without building Card
    /// objects.
    /// </summary>
    public List<string> GetCardNamesByOwner(string ownerName) {
        
        List<string> myList = new List<string>();
        
        foreach (CsvCard item in _cards) {
            if (item.owner == ownerName) {
                myList.Add(item.name);
            }
        }
        
        return myList;
    }
    
    /// <summary>
    /// Returns the first ability whose trimmed name matches the trimmed argument, with big_card as
    /// its description, or null if none match.
    /// </summary>
    public Ability GetAbility(string abilityName) {
        foreach (CsvAbility item in _abilities) {
            if (item.name.Trim() == abilityName.Trim()) {
                Ability myAbility = new Ability();
                myAbility.name = item.name;
                myAbility.description = item.big_card;
                return myAbility;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Returns the unused quotes for a commander and situation pair, both matched exactly. If the
    /// pool holds none, it refills the pool with every matching row from _dialog.
    /// </summary>
    public List<string> GetDialog(string commander, string situation) {

        List<string> list = new List<string>();
        // Quotes already removed by UseDialog are left out, so repeated calls shrink the result
        // until the pair is used up.
        foreach (CsvDialog csv in _dialogPool) {
            
            if ((csv.commander == commander) && (csv.situation == situation)) {
                list.Add(csv.quote);
            }
        }
        
        // An empty result triggers a refill, so after the last quote is used the next call returns
        // the full set again. If _dialog has no match, the result stays empty.
        if (list.Count == 0) {
            foreach (CsvDialog csv in _dialog) {
                if ((csv.commander == commander) && (csv.situation == situation)) {
                    _dialogPool.Add(csv);
                    list.Add(csv.quote);
                }
            }
        }
        
        return list;
    }
    
    /// <summary>
    /// Removes only the first pool entry with this exact text, whatever its commander or situation.
    /// </summary>
    public void UseDialog(string quote) {
        foreach (CsvDialog csv in _dialogPool) {
            if (csv.quote == quote) {
                // Leaving the loop right after Remove keeps the foreach from going on over a list
                // it has just changed.
                _dialogPool.Remove(csv);
                break;
            }
        }
    }
    
    /// <summary>
    /// Expands deck rows into a flat list of card names, one entry per copy, in CSV order. Rows
    /// naming the same card add together, so two rows with qty 2 and 1 give three entries.
    /// </summary>
    public List<string> GetDeck(string deckName) {
        
        List<string> myList = new List<string>();
        
        foreach (CsvDeck item in _decks) {
            if (item.deck_name == deckName) {
                try {
                    // The quantity is converted again on every loop test. A zero or negative qty
                    // adds nothing.
                    for (int i = 0; i < Convert.ToInt32(item.qty); i++) {
                        myList.Add(item.card);
                    }
                } catch (Exception e) {
                    // A qty that cannot be converted skips that row with a warning, and the other
                    // rows still load.
                    Debug.LogWarning("Exception when loading card : " + item.card + " ; from deck : " + deckName + "...\n" + e.Message);
                }
            }
        }

        return myList;
    }
    
    /// <summary>
    /// Picks a random card name from the given owner at the requested rarity, or returns an empty
    /// string when none qualify.
    /// </summary>
    public string GetRandomCardNameForOwnerAndRarity(string commander, CardRarity rarity)
    {
        List<string> eligibleOwners = new List<string>();
        eligibleOwners.Add(commander);
        
        List<string> potentials = new List<string>();
        // Rare maps to "R", SuperRare to "RR", and any other rarity falls back to "C".
        string rarityString = "C";
        if (rarity == CardRarity.Rare) {
            rarityString = "R";
        }
        if (rarity == CardRarity.SuperRare) {
            rarityString = "RR";
            
            // Only super-rare requests add the extra owners, one for each SKU string in ownedSkus.
            if (The.One.persistenceMgr.ownedSkus.Contains("traxxfalcons")) eligibleOwners.Add("TRAXX DLC");
            if (The.One.persistenceMgr.ownedSkus.Contains("andoroidjunior")) eligibleOwners.Add("A.JR. DLC");
            if (The.One.persistenceMgr.ownedSkus.Contains("blobxzone")) eligibleOwners.Add("XZONE DLC");
            if (The.One.persistenceMgr.ownedSkus.Contains("captdefensor")) eligibleOwners.Add("C.D. DLC");
            if (The.One.persistenceMgr.ownedSkus.Contains("longbowpanzer")) eligibleOwners.Add("ARMOR DLC");
            
        }
        
        foreach (CsvCard card in _cards) {
            if (eligibleOwners.Contains(card.owner)) {
                // Rows marked "DLC" qualify at any requested rarity as long as their owner is
                // eligible.
                if (card.rarity == rarityString || card.rarity == "DLC") {
                    potentials.Add(card.name);
                }
            }
        }
        
        if (potentials.Count > 0) {
            // Unity's integer Random.Range excludes the maximum, so rand runs from 0 to Count-1.
            int rand = UnityEngine.Random.Range(0, potentials.Count);
            return potentials[rand];
        }
        return string.Empty;
    }
    
    /// <summary>
    /// Picks a random number string for the commander. Only SuperRare maps to "RR", and every other
    /// rarity, including Common, maps to "R".
    /// </summary>
    public string GetRandomNumberForOwnerAndRarity(string commander, CardRarity rarity, List<string> excludeNumbers) 
    {
        List<string> potentials = new List<string>();
        string rarityString = "R";
        if (rarity == CardRarity.SuperRare) {
            rarityString = "RR";
        }

        foreach (CsvNumber number in _numbers) {
            if (number.commander == commander && number.rarity == rarityString) {
                // excludeNumbers may be null, which means nothing is excluded. When every
                // candidate is excluded, the method returns an empty string.
                if (excludeNumbers == null || !excludeNumbers.Contains(number.number)) {
                    potentials.Add(number.number);
                }
            }
        }
        
        if (potentials.Count > 0) {
            return potentials[UnityEngine.Random.Range(0, potentials.Count)];
        }
        return string.Empty;
    }
    
    /// <summary>
    /// Returns every card name from the fixed owner list, plus the owners unlocked by SKUs,
    /// filtered by rarity. With rare true it keeps R, RR and DLC rows, and with rare false it keeps
    /// only C.
    /// </summary>
    public List<string> GetAllEligibleCardNames(bool rare = true) {
        
        // Preferences are reloaded first so ownedSkus reflects the latest saved purchases before
        // the owner checks below.
        The.One.persistenceMgr.LoadPrefs();
        
        List<string> potentials = new List<string>();
        
        // This list leaves out SGT SLAM and STARDOG, two names handled in Reload, so their cards
        // are never returned.
        List<string> eligibleOwners = new List<string>();
        eligibleOwners.Add("FANCYBOT");
        eligibleOwners.Add("CPL KRAK");
        eligibleOwners.Add("CYTOSINOR");
        eligibleOwners.Add("SGT BLOK");
        eligibleOwners.Add("COSBLAST");
        eligibleOwners.Add("URACILLON");
        eligibleOwners.Add("HATE BIT");
        eligibleOwners.Add("SHADOW NERD");
        
        if (The.One.persistenceMgr.ownedSkus.Contains("traxxfalcons")) eligibleOwners.Add("TRAXX DLC");
        if (The.One.persistenceMgr.ownedSkus.Contains("andoroidjunior")) eligibleOwners.Add("A.JR. DLC");
        if (The.One.persistenceMgr.ownedSkus.Contains("blobxzone")) eligibleOwners.Add("XZONE DLC");
        if (The.One.persistenceMgr.ownedSkus.Contains("captdefensor")) eligibleOwners.Add("C.D. DLC");
        if (The.One.persistenceMgr.ownedSkus.Contains("longbowpanzer")) eligibleOwners.Add("ARMOR DLC");
        
        // Results follow CSV order and may contain a name twice if two rows share it.
        foreach (CsvCard card in _cards) {
            if (rare) {
                if (eligibleOwners.Contains(card.owner)) {
                    if (card.rarity == "R" || card.rarity == "RR" || card.rarity == "DLC") {
                        potentials.Add(card.name);
                    }
                }
            } else {
                if (eligibleOwners.Contains(card.owner)) {
                    if (card.rarity == "C") {
                        potentials.Add(card.name);
                    }
                }
                            
            }
        }
            
        return potentials;
    }
    
    /// <summary>
    /// Returns null when Reload built no entry for this commander.
    /// </summary>
    public CommanderInfo GetCommanderInfo(EnemyCommander commander) {
        if (_commanderDict.ContainsKey(commander)) return _commanderDict[commander];
        return null;
    }
    
    /// <summary>
    /// Finds the row with the largest xp that currentXp has reached. The first row is always taken
    /// as the starting candidate, and a row replaces it only if its xp is both higher and reached.
    /// With rows at 0, 100 and 250 and currentXp 120, this gives the 100 row.
    /// </summary>
    public XPLevel GetLevelForXP(int currentXp) {
        CsvLevel highestLevel = null;
        foreach (CsvLevel level in _levels) {
            // The xp cells are converted on every comparison, so they must be numeric.
            if (highestLevel == null || (((Convert.ToInt32(level.xp) > Convert.ToInt32(highestLevel.xp)) && (currentXp >= Convert.ToInt32(level.xp)))) ) {
                highestLevel = level;
            }
        }
        
            // The fields after this are filled the same way as in GetLevel, from the chosen row.
            XPLevel xpLevel = new XPLevel();

            // xpLevel.xp is left unset here, unlike in GetLevel.
            xpLevel.level = Convert.ToInt32(highestLevel.level);
            xpLevel.levelUpFlavorText = highestLevel.flavor_text;

            xpLevel.maxCardsInHand = Convert.ToInt32(highestLevel.hand_cards);

            xpLevel.maxCalcSize = Convert.ToInt32(highestLevel.calculator_numerals);
            xpLevel.maxCalcSizeCalculord= Convert.ToInt32(highestLevel.calculord_numerals);

            xpLevel.startingHealth = Convert.ToInt32(highestLevel.base_health);

            // Each multiplier starts at 0 and stays 0 if TryParse fails, since TryParse also sets
            // its output to 0 on failure.
            float multFancybot = 0, multStardog = 0, multCplKrak = 0, multCytosinor = 0, multSgtBlok = 0, multCosblast = 0, multUracillon = 0, multHateBit = 0, multShadowNerd = 0;

            float.TryParse(highestLevel.mult_FANCYBOT, out multFancybot);
            float.TryParse(highestLevel.mult_STARDOG, out multStardog);
            float.TryParse(highestLevel.mult_CPL_KRAK, out multCplKrak);
            float.TryParse(highestLevel.mult_CYTOSINOR, out multCytosinor);
            float.TryParse(highestLevel.mult_SGT_BLOK, out multSgtBlok);
            float.TryParse(highestLevel.mult_COSBLAST, out multCosblast);
            float.TryParse(highestLevel.mult_URACILLON, out multUracillon);
            float.TryParse(highestLevel.mult_HATE_BIT, out multHateBit);
            float.TryParse(highestLevel.mult_SHADOW_NERD, out multShadowNerd);

            // The dictionary gets nine keys, from Fancybot to ShadowNerd. No SgtSlam entry is
            // written here.
            xpLevel.multiplier[EnemyCommander.Fancybot] = multFancybot;
            xpLevel.multiplier[EnemyCommander.Stardog] = multStardog;
            xpLevel.multiplier[EnemyCommander.CplKrak] = multCplKrak;
            xpLevel.multiplier[EnemyCommander.Cytosinor] = multCytosinor;
            xpLevel.multiplier[EnemyCommander.SgtBlok] = multSgtBlok;
            xpLevel.multiplier[EnemyCommander.Cosblast] = multCosblast;
            xpLevel.multiplier[EnemyCommander.Uracillon] = multUracillon;
            xpLevel.multiplier[EnemyCommander.HateBit] = multHateBit;
            xpLevel.multiplier[EnemyCommander.ShadowNerd] = multShadowNerd;

            return xpLevel;
    }
    
    /// <summary>
    /// Looks a level up by its 1-based position in the levels table, not by the level cell's value,
    /// so GetLevel(3) reads _levels[2].
    /// </summary>
    public XPLevel GetLevel(int level) {
        
        // A level above the row count returns null. With 10 rows, GetLevel(11) gives null.
        if (_levels.Count >= level) {
            // The row's own level value is read separately below, so position and level number
            // only agree if the CSV is in order.
            CsvLevel levelRow = (CsvLevel)_levels[level - 1];
        
            XPLevel xpLevel = new XPLevel();

            xpLevel.level = Convert.ToInt32(levelRow.level);
            xpLevel.xp = Convert.ToInt32(levelRow.xp);
            xpLevel.levelUpFlavorText = levelRow.flavor_text;

            xpLevel.maxCardsInHand = Convert.ToInt32(levelRow.hand_cards);

            xpLevel.maxCalcSize = Convert.ToInt32(levelRow.calculator_numerals);
            xpLevel.maxCalcSizeCalculord= Convert.ToInt32(levelRow.calculord_numerals);

            xpLevel.startingHealth = Convert.ToInt32(levelRow.base_health);

            float multFancybot = 0, multStardog = 0, multCplKrak = 0, multCytosinor = 0, multSgtBlok = 0, multCosblast = 0, multUracillon = 0, multHateBit = 0, multShadowNerd = 0;

            float.TryParse(levelRow.mult_FANCYBOT, out multFancybot);
            float.TryParse(levelRow.mult_STARDOG, out multStardog);
            float.TryParse(levelRow.mult_CPL_KRAK, out multCplKrak);
            float.TryParse(levelRow.mult_CYTOSINOR, out multCytosinor);
            float.TryParse(levelRow.mult_SGT_BLOK, out multSgtBlok);
            float.TryParse(levelRow.mult_COSBLAST, out multCosblast);
            float.TryParse(levelRow.mult_URACILLON, out multUracillon);
            float.TryParse(levelRow.mult_HATE_BIT, out multHateBit);
            float.TryParse(levelRow.mult_SHADOW_NERD, out multShadowNerd);

            xpLevel.multiplier[EnemyCommander.Fancybot] = multFancybot;
            xpLevel.multiplier[EnemyCommander.Stardog] = multStardog;
            xpLevel.multiplier[EnemyCommander.CplKrak] = multCplKrak;
            xpLevel.multiplier[EnemyCommander.Cytosinor] = multCytosinor;
            xpLevel.multiplier[EnemyCommander.SgtBlok] = multSgtBlok;
            xpLevel.multiplier[EnemyCommander.Cosblast] = multCosblast;
            xpLevel.multiplier[EnemyCommander.Uracillon] = multUracillon;
            xpLevel.multiplier[EnemyCommander.HateBit] = multHateBit;
            xpLevel.multiplier[EnemyCommander.ShadowNerd] = multShadowNerd;

            return xpLevel;
        }
        
        return null;
    }

}

/// <summary>
/// Common base for all row types, so that every table can be held in a List&lt;ICsv&gt; and cast
/// back to its row type when read.
/// </summary>
public class Csv : ICsv {
    
}

/// <summary>
/// One card row. Every cell is kept as raw text, and GetCard converts the numeric and enum-like
/// ones, falling back to defaults when a cell is bad.
/// </summary>
public class CsvCard : Csv {
    
    public string code;
    public string owner;
    public string race;
    public string role;
    public string type;
    public string tactic_targets;
    public string name;
    public string ap;
    public string hp;
    public string cost;
    public string meta_cost;
    public string hand_priority;
    public string lane_priorities;
    public string size;
    public string rarity;

    public string ability1;
    public string ability1param;
    public string ability2;
    public string ability2param;

}

/// <summary>
/// Ability row; GetAbility uses big_card as the description.
/// </summary>
public class CsvAbility : Csv {
    public string name;
    public string big_card;
}

/// <summary>
/// Dialog row, matched exactly on commander and situation by GetDialog, with quote as the text
/// handed out.
/// </summary>
public class CsvDialog : Csv {
    public string commander;
    public string situation;
    public string quote;
}

/// <summary>
/// Deck row: qty copies of card in deck_name, expanded by GetDeck.
/// </summary>
public class CsvDeck : Csv {
    public string deck_name;
    public string card;
    public string qty;
}

/// <summary>
/// Tactic row, turned into tacticDict entries keyed by name.
/// </summary>
public class CsvTactic : Csv {
    public string name;
    public string small_card;
    public string big_card;
}

/// <summary>
/// Commander row. Reload converts level, hp, hand_size and meta_t1 to meta_t9 to integers and
/// ignores cells that fail.
/// </summary>
public class CsvCommander : Csv {
    public string name;
    
    public string level;
    public string hp;
    public string hand_size;
    
    public string meta_t1;
    public string meta_t2;
    public string meta_t3;
    public string meta_t4;
    public string meta_t5;
    public string meta_t6;
    public string meta_t7;
    public string meta_t8;
    public string meta_t9;
    
}

/// <summary>
/// Level row, read by GetLevel and GetLevelForXP. Its mult_ columns become the nine multiplier
/// entries, and xp must be numeric for GetLevelForXP.
/// </summary>
public class CsvLevel : Csv {
    public string level;
    public string xp;
    public string flavor_text;
    public string base_health;
    public string calculator_numerals;
    public string calculord_numerals;
    public string hand_cards;
    public string mult_FANCYBOT;
    public string mult_STARDOG;
    public string mult_CPL_KRAK;
    public string mult_CYTOSINOR;
    public string mult_SGT_BLOK;
    public string mult_COSBLAST;
    public string mult_URACILLON;
    public string mult_HATE_BIT;
    public string mult_SHADOW_NERD;
}

/// <summary>
/// Scoring row; rows with a blank event_name or amount never reach scoreAmountDict.
/// </summary>
public class CsvScoring : Csv {
    public string event_name;
    public string amount;
}

/// <summary>
/// Number row, filtered on commander and on rarity "R" or "RR" by GetRandomNumberForOwnerAndRarity.
/// </summary>
public class CsvNumber : Csv {
    public string number;
    public string commander;
    public string rarity;
}

/// <summary>
/// Row shape with three text cells: timestamp, level and message.
/// </summary>
public class CsvLog : Csv {
    public string timestamp;
    public string level;
    public string message;
}
