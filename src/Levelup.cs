/*
 * A modal level-up panel that offers three attribute bonuses and applies the one the player
 * confirms. OnStart builds the options and wires each button to a yes/no confirmation popup.
 * Confirming raises the chosen attribute, advances the level, carries over extra experience, saves
 * the game and closes the panel.
 */
using UnityEngine;
using Pelvato;



public class Levelup : Control
{

    int selectItem = 0;
    LevelupBonus[] bonus = new LevelupBonus[3];

    public static void Make(){
        // Only one panel may exist at a time, so a second call does nothing.
        Levelup pl = FindObjectOfType<Levelup>();
        if(pl!=null)    return;
        Obj.Load("Prefabs/UI/levelup");
    }
    
    public override void OnStart (){
        Text t = GetChild<Text>("Text");
        t.text = Res.GetString(13);
        
        // make menu items
        for(int i=0; i<3; i++){
            
            if(i==0) bonus[i] = new LevelupBonus(Player.classPrimeAttri[0]);
            else if(i==1) bonus[i] = new LevelupBonus(Player.classPrimeAttri[1]);
            else{
                int temp = -1;
                // The third option is the (level % 3)-th attribute index that is not one of the
                // class's two prime attributes. With primes 0 and 1, level 3 gives 2 and level 4
                // gives 3.
                for (int j = 0; j <= Player.a.level%3; j++) {
                    ++temp;
                    while (temp == Player.classPrimeAttri[0] || temp == Player.classPrimeAttri[1]) {
                        ++temp;
                    }
                }
                bonus[i] = new LevelupBonus(temp);
            }

            CtrlButton bton = GetChild<CtrlButton>("btn"+i);
            t = bton.GetChild<Text>("Text");
            t.text = bonus[i].titlestr;
            bton.AddListener("OnRelease", delegate () { 
                // Button names have the form "btn" plus a digit, so the index comes from the name.
                selectItem = int.Parse(eventObject.name.Substring(3));
                SimplePopup.Make(bonus[selectItem].text, ButtonType.YES_NO,
                    delegate () { 
                        bonus[selectItem].AddBonus();
                        Destroy(gameObject);
                    },
                    null);
            });
        }

        AddTween(new TweenPop(0.5f));
    }
    
    public override bool OnKeyPress(KeyCode keycode)
    {
        // Consumes every key press so that nothing behind the panel reacts.
        return true;
    }

    
    // prevent key event
    public override bool IsBound(float _x, float _y){
        return true;
    }

    private class LevelupBonus
    {
        private const int ATTRIBUTE = 0;
        private const int SKILL = 1;

        private int type;
        public string titlestr, text;

        public LevelupBonus(int _t ){
            type = _t;

            string[] str = CSVReader.GetRowData("res-levelup", type);

            // The CSV row holds a title and a description for each language, side by side. For
            // lang 1 these are columns 2 and 3.
            titlestr = str[Res.lang*2];
            text = str[Res.lang*2 + 1];
            
            
        }

        public void  AddBonus()
        {
            switch(type){
                case (int)Player.Attribute.Strength:
                    // The new value is the stored attribute from getLawData plus one.
                    Player.a.strength = Player.a.getLawData("strength") + 1;
                    break;
                case (int)Player.Attribute.Agility:
                    Player.a.agility = Player.a.getLawData("agility") + 1;
                    break;
                case (int)Player.Attribute.Intellection:
                    Player.a.intellect = Player.a.getLawData("intellect") + 1;
                    break;
                case (int)Player.Attribute.Vitality:
                    Player.a.vitality = Player.a.getLawData("vitality") + 1;
                    break;
                case (int)Player.Attribute.Will:
                    Player.a.willpower = Player.a.getLawData("willpower") + 1;
                    break;
            }
            
            Player.a.level++;
            // Experience above the threshold carries over, and the next threshold equals the new
            // level.
            Player.a.xp -= Player.a.maxxp;
            Player.a.maxxp = Player.a.level;

      		Player.a.hp += Player.classHPBonus;
            Player.a.mp += Player.classMPBonus;
            PlayerUI.a.Init();
            
            if (Player.a.playerVersion >= 10012)
            {
                GameCenter.a.ReportScore(Player.a.level, "depth002");
            }
            
            // Records the new level when it is the highest reached so far, before the game data is
            // saved.
            if (Player.GetGameSetup("maxlevel").AsInt < Player.a.level){
                Player.SetGameSetup("maxlevel", Player.a.level);
            }
            
            Player.SaveGameData();
        }
    }
    
}
