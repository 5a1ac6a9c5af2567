/*
 * Runs a round-based listen-and-pick game: the name of a randomly chosen character is spoken, and
 * a choice is reported through DoRightCheck or DoWrongCheck. The characters come in consecutive
 * groups whose sizes are listed in num, and the CurrentStep setter moves from one group to the
 * next. GameStartFunc copies the character data and clips, then sets CurrentStep to 0, which lays
 * out the first group through init and picks RightCharacter through UpdateRightChar. animEnd,
 * animEndFalse and MiddleEnd reset the animator and either prompt again or advance the step. The
 * static Character_multiple.Responding and IsPlay flags are shared state that keep input closed
 * while a prompt or an animation runs. After the last group, a video plays and GameEndAudio sets
 * up the end screen.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using UnityEngine.SceneManagement;
using XLua;
using LuaTest;

[Serializable]
public class AllGameObject
{
    public string name;
    public GameObject gObject;
}
[Serializable]
public class ModelAudioClip
{
    public string name;
    public AudioClip audioClip;
}

[Serializable]
public class ModelMaterial
{
    public string name;
    public Material material;
}

public class GameManage_multiple : SerializedMonoBehaviour
{
    /// <summary>
    /// Assigned in GameStartFunc rather than Awake, so it stays null until a game has been started.
    /// </summary>
    public static GameManage_multiple instance;
    public Animator player;
    public Animation playerTwo;

    public AudioManager AudioPlayer;
    /// <summary>
    /// Keys are character names, added in GameStartFunc, plus fixed keys such as play1 and the
    /// entries of names, which must already be present or lookups throw.
    /// </summary>
    public Dictionary<string, AudioClip> AudioClips;
    //当前音标准答案
    public int _currentStep;
    /// <summary>
    /// Name of the character to be found; UpdateRightChar sets it to empty once the group has no
    /// candidates left, and TryAgain checks for that.
    /// </summary>
    public string RightCharacter;//随机 正确角色
    public List<CharacterData> CharacterDatas;//当前集合角色信息
    public List<Character_multiple> allCharacters = new List<Character_multiple>();//生成出来的角色
    public GameData data;//游戏数据
    /// <summary>
    /// Character names in data order; each group is a consecutive slice of this list, located with
    /// num.
    /// </summary>
    public List<string> Characters = new List<string>();//游戏数据中角色 读写
    /// <summary>
    /// The current group's names that have not been chosen yet; UpdateRightChar removes each pick,
    /// and init indexes it by position.
    /// </summary>
    public List<String> repareChar = new List<string>();//用到的 小区角色名连接

    /// <summary>
    /// Set by DoRightCheck; animStart closes it and animEnd hides it.
    /// </summary>
    Character_multiple rightCharacter;//当前正确角色 
    /// <summary>
    /// Indexed as YanSe[step][slot]; each slot's properties are copied onto the matching material
    /// slot of every TangYuan renderer.
    /// </summary>
    public Material[][] YanSe;
    /// <summary>
    /// One clip key per group, played by playMidAudio.
    /// </summary>
    public string[] names;
    /// <summary>
    /// Size of each group; the sum of the earlier entries gives the group's start index in
    /// Characters and CharacterDatas, and its animator offset.
    /// </summary>
    public int[] num;

    public List<GameObject> flag = new List<GameObject>();
    public List<GameObject> TangYuan = new List<GameObject>();
    public List<GameObject> flag_end = new List<GameObject>();
    public GameObject End;
    public bool isLook2;

    public float waitTime;
    public float waitTimeEnd;
    public Canvas[] cs;
    public GameObject GameEnd;


    public void GameStartFunc()
    {
        instance = this;
        allCharacters.ForEach((e) => { e.gameObject.SetActive(false); });
        this.CharacterDatas = data.Characters.Select((e) => { return e; }).ToList();
        
        // Names that are already present are skipped, so the first clip registered under a name
        // wins, including across repeated starts.
        CharacterDatas.ForEach((e) => { if (!AudioClips.ContainsKey(e.CharacterName)) { AudioClips.Add(e.CharacterName, e.CharAudio); } });

        this.Characters = CharacterDatas.Select((e) => { return e.CharacterName; }).ToList();
        // Must come before the prompt: the setter fills repareChar and picks RightCharacter, which
        // AudioClips is then indexed by.
        CurrentStep = 0;
        Character_multiple.Responding = false;
        //响应中
        PlayAudioClip(AudioClips[RightCharacter]);
        StartCoroutine(Responding());

    }



    public IEnumerator Responding()
    {
        // Uses the clip length as the time to wait, so input opens exactly when the prompt
        // finishes.
        yield return new WaitForSeconds(AudioClips[RightCharacter].length);
        Character_multiple.Responding = true;
    }
    public void TryAgain()
    {
        // Replays the prompt only when input is open, SetAnim is back at 0, no animation is
        // flagged and a target remains; otherwise it only logs.
        if (Character_multiple.Responding && player.GetInteger("SetAnim") == 0 && !Character_multiple.IsPlay && !string.IsNullOrWhiteSpace(RightCharacter))
        {
            Character_multiple.Responding = false;
            //响应中
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
        else
        {
            
            Debug.Log("动画播放中或者正在读" + Character_multiple.Responding+"--"+player.GetInteger("SetAnim"));
        }

    }
    /// <summary>
    /// Runs after a correct pick: it hides the found character and resets the animator, then
    /// advances the group if no character is still active, or otherwise speaks the RightCharacter
    /// that DoRightCheck already chose.
    /// </summary>
    public void animEnd()
    {
        if (rightCharacter != null)
        {
            rightCharacter.Hide();
        }




        player.SetInteger("SetAnim", 0);
        Character_multiple.IsPlay = false;
        // Find returns null only when every character in allCharacters is inactive.
        if (allCharacters.Find((e) => { return e.gameObject.activeSelf; }) == null)
        {


            CurrentStep = CurrentStep + 1;
        }
        else
        {
            Character_multiple.Responding = false;
            //响应中
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());

        }

    }
    /// <summary>
    /// Same as animEnd but hides nothing and keeps RightCharacter, so after a wrong pick the same
    /// name is prompted again.
    /// </summary>
    public void animEndFalse()
    {

        player.SetInteger("SetAnim", 0);
        Character_multiple.IsPlay = false;
        if (allCharacters.Find((e) => { return e.gameObject.activeSelf; }) == null)
        {
            CurrentStep = CurrentStep + 1;
        }
        else
        {
            Character_multiple.Responding = false;
            //响应中
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
    }
    public void animStart()
    {
        // rightCharacter is null until DoRightCheck has run once.
        rightCharacter.Close();
    }
    public void animStartAndEnd()
    {
        animStart();
        animEnd();
    }
    /// <summary>
    /// 播放语音
    /// </summary>
    /// <param name="clip"></param>
    public void PlayAudioClip(AudioClip clip)
    {
        AudioPlayer.Play(clip, null);
    }
    public void PlayAudioClip2(AudioClip clip)
    {
        AudioPlayer.Play2(clip);
    }

    //游戏管 理方法



    private void Start()
    {
        allCharacters.ForEach((e) => { e.gameObject.SetActive(false); });

    }
    public void StartGame()
    {
        Character_multiple.IsPlay = false;

        AudioPlayer.Play(AudioClips["play1"], GameStartFunc);
    }

    public void InitAnimTwo()
    {

        
        
        // Play, Sample and Stop together apply the pose of the init clip and leave the animation
        // halted.
        playerTwo.Play("init");
        playerTwo.Sample();
        playerTwo.Stop();
    }

    /// <summary>
    /// Starts the prompt for a group after the first one; it must run after init, because
    /// UpdateRightChar removes an entry from repareChar, which init reads by position.
    /// </summary>
    public void MiddleEnd()
    {
        if (playerTwo != null)
        {
            InitAnimTwo();
        }


        player.SetInteger("SetAnim", 0);

        UpdateRightChar();

        Character_multiple.Responding = false;
        Character_multiple.IsPlay = false;
        PlayAudioClip(AudioClips[RightCharacter]);
        StartCoroutine(Responding());


    }

    public void playMidAudio()
    {
        init();
        
        // An empty names array skips the clip; otherwise names needs one entry for each group.
        if (names.Length > 0)
        {
            PlayAudioClip(AudioClips[names[_currentStep]]);
        }
    }
    IEnumerator playMidAudioAndEnd()
    {


        // playMidAudio (through init) runs before MiddleEnd for the ordering reason given on
        // MiddleEnd.
        yield return new WaitForSeconds(waitTime);
        playMidAudio();
        MiddleEnd();
    }
    /// <summary>
    /// The setter does all the per-group setup: it recolours TangYuan, slices repareChar out of
    /// Characters, then either lays out group 0 directly or starts the ToLook animation for later
    /// groups; past the last group it ends the game.
    /// </summary>
    public int CurrentStep
    {
        get { return _currentStep; }
        set
        {

            _currentStep = value;
            if (_currentStep < num.Length)
            {
                TangYuan.ForEach((e) =>
                {
                    if (YanSe.Length != 0)
                    {
                        for (int i = 0; i < YanSe[_currentStep].Length; i++)
                        {
                            e.GetComponent<Renderer>().materials[i].CopyPropertiesFromMaterial(YanSe[_currentStep][i]);

                        }

                    }
                });
                int sum = 0;
                for (int i = 0; i < _currentStep; i++)
                {
                    sum += num[i];
                }
                // Example: num = {3,4} and step 1 give sum 3, so this is GetRange(3,4), which is
                // Characters[3..6]; it throws if Characters has fewer than 7 entries.
                this.repareChar = Characters.GetRange(sum, num[_currentStep]);//获取随机范围等于当前数值的角色。
                if (_currentStep > 0)
                {

                    // For later groups the layout and target are not set here; playMidAudio and
                    // MiddleEnd set them.
                    Character_multiple.IsPlay = true;
                    player.SetTrigger("ToLook");
                }
                else
                {
                    init();
                    UpdateRightChar();
                }

            }
            else
            {
                if (isLook2)
                {
                    Character_multiple.IsPlay = true;
                    player.SetTrigger("ToLook2");
                }
                else
                {
                    // Invoke calls by name after waitTimeEnd seconds.
                    Invoke("PlayVideo", waitTimeEnd);
                }

            }
        }
    }
    public void PlayVideo()
    {
        // MoviePlayerManager_game calls GameEndAudio once the video's first frame has arrived.
        MoviePlayerManager_game.Instance.PlayVideoByVideoPath(GameEndAudio);
    }

    public void Back()
    {
        // Clearing render makes MoviePlayerManager_game.OnEnable build a fresh RenderTexture the
        // next time it is enabled.
        MoviePlayerManager_game.Instance.player.targetTexture = null;
        MoviePlayerManager_game.Instance.MovieScreen.texture = null;
        MoviePlayerManager_game.Instance.render = null;
        Resources.UnloadUnusedAssets();
        for (int i = 0; i < cs.Length; i++)
        {
            cs[i].enabled = false;
        }
        if (GameObject.Find("Reflection Probe")!=null) {
            


            DestroyImmediate(GameObject.Find("Reflection Probe"));
        }
        GameObject.Find("游戏").SetActive(false);
    }
    /// <summary>
    /// Restores the group-0 colours on TangYuan, shows flag and End, hides flag_end, then activates
    /// GameEnd.
    /// </summary>
    void GameEndAudio()
    {
        if (playerTwo != null)
        {
            InitAnimTwo();
        }
        TangYuan.ForEach((e) =>
        {
            if (YanSe.Length != 0)
            {
                for (int i = 0; i < YanSe[0].Length; i++)
                {
                    e.GetComponent<Renderer>().materials[i].CopyPropertiesFromMaterial(YanSe[0][i]);

                }
            }
        });
        flag.ForEach((e) =>
        {
            e.gameObject.SetActive(true);
        });
        flag_end.ForEach((e) =>
        {
            e.SetActive(false);
        });
        if (End != null)
        {
            End.SetActive(true);
        }
        GameEndFunc();

    }

    void GameEndFunc()
    {
        GameEnd.SetActive(true);

    }
    public void InitScene()
    {
        SceneManager.LoadScene("scene");
    }

    internal void DoWrongCheck(int i)
    {
        index = i;
        // 99 is the SetAnim value used for a wrong pick, and index records which slot was chosen.
        player.SetInteger("SetAnim", 99);
    }

    public int index;
    internal void DoRightCheck(Character_multiple flag)//选择了正确角色

    {
        int sum = 0;
        for (int i = 0; i < _currentStep; i++)
        {
            sum += num[i];
        }

        // FindIndex returns -1 if flag is not in the list, which gives SetAnim = sum.
        var rightIndex = allCharacters.FindIndex((e) => { return e == flag; });

        // Gives every character across all groups its own state: with num = {3,4}, the third slot
        // in step 1 gives 2 + 1 + 3 = 6.
        player.SetInteger("SetAnim", rightIndex + 1 + sum);

        rightCharacter = flag;

        // The next target is picked now, so the prompt that animEnd plays already names it.
        UpdateRightChar();
    }
    /// <summary>
    /// 本次4个里选择的正确角色
    /// </summary>
    private void UpdateRightChar()
    {
        if (repareChar.Count > 0)
        {
            // Draws uniformly and then removes the pick, so no name repeats within a group; Remove
            // deletes only the first equal entry.
            var rRightChar = repareChar[new System.Random().Next(repareChar.Count)];
            repareChar.Remove(rRightChar);
            RightCharacter = rRightChar;
        }
        else
        {
            RightCharacter = "";

        }

    }





    //当前所有角色

    void init()
    {
        // count becomes the group's start offset in CharacterDatas, and arr becomes a random
        // ordering of 0..n-1 for the n slots of this group.
        int count = 0;
        int[] arr0;
        int[] arr;
        int i, picked;
        for (int h = 0; h < _currentStep; h++)
        {
            count += num[h];
        }
        arr0 = new int[num[_currentStep]];//分配临时数组空间

        for (int z = 0; z < arr0.Length; z++)    //临时数组赋值0到n-1
            arr0[z] = z;

        arr = new int[num[_currentStep]];
        i = 0;
        picked = 0;
        int x = 0;
        // Trace for n = 3: arr0 is {0,1,2}; i = 1 gives arr[0] = 1 and arr0 {0,2,2}; i = 1 gives
        // arr[1] = 2; i = 0 gives arr[2] = 0.
        while (picked < num[_currentStep])
        {

            int remaining = num[_currentStep] - picked;
            i = UnityEngine.Random.Range(0, remaining);//最大值左闭右开区间

            arr[x++] = arr0[i];    //arr数组用于存放随机数

            picked++;

            // Moves the last undrawn value into the drawn spot, so each value is drawn exactly
            // once.
            arr0[i] = arr0[remaining - 1];    //交换数据
        }
        for (int h = 0; h < num[_currentStep]; h++)
        {
            print("随机后" + arr[h]);
        }
        GetLuaClick1();
        for (int h = 0; h < num[_currentStep]; h++)
        {
            // The name and the sprite use the same offset, count + arr[h]; repareChar must still
            // hold the whole group, and allCharacters needs at least n entries.
            allCharacters[h].Init(repareChar[arr[h]], CharacterDatas[arr[h] + count].NormalSpritePath, _currentStep);
            allCharacters[h].gameObject.SetActive(true);
        }

    }
    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Each GetLuaClickN forwards to StartOnClickN on this object's LuaBehaviour and does nothing
    /// if that component is absent.
    /// </summary>
    public void GetLuaClick1()
    {
        if (GetComponent<LuaBehaviour>() != null)
        {
            GetComponent<LuaBehaviour>().StartOnClick1();
        }
    }
    public void GetLuaClick2()
    {
        if (GetComponent<LuaBehaviour>() != null)
        {
            GetComponent<LuaBehaviour>().StartOnClick2();
        }
    }
    public void GetLuaClick3()
    {
        if (GetComponent<LuaBehaviour>() != null)
        {
            GetComponent<LuaBehaviour>().StartOnClick3();
        }
    }
    public void GetLuaClick4()
    {
        if (GetComponent<LuaBehaviour>() != null)
        {
            GetComponent<LuaBehaviour>().StartOnClick4();
        }
    }
    public void GetLuaClick5()
    {
        if (GetComponent<LuaBehaviour>() != null)
        {
            GetComponent<LuaBehaviour>().StartOnClick5();
        }
    }
    public void GetLuaClick6()
    {
        if (GetComponent<LuaBehaviour>() != null)
        {
            GetComponent<LuaBehaviour>().StartOnClick6();
        }
    }
    public void GetLuaClick7()
    {
        if (GetComponent<LuaBehaviour>() != null)
        {
            GetComponent<LuaBehaviour>().StartOnClick7();
        }
    }
    public void GetLuaClick8()
    {
        if (GetComponent<LuaBehaviour>() != null)
        {
            GetComponent<LuaBehaviour>().StartOnClick8();
        }
    }
    public void GetLuaClick9()
    {
        if (GetComponent<LuaBehaviour>() != null)
        {
            GetComponent<LuaBehaviour>().StartOnClick9();
        }
    }
}
