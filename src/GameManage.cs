/*
 * Runs the rounds of a character recognition game and the audio and animation gating between them.
 * GameStartFunc registers each CharacterData's clip under its name and sets CurrentStep to 0. It
 * then plays the prompt for RightCharacter, and the Responding coroutine enables input only after
 * that clip's length. The CurrentStep setter switches rounds: within num it recolors TangYuan,
 * takes this round's names into repareChar and either lays out tiles or triggers "ToLook"; past
 * the end it triggers "ToLook2" or schedules PlayVideo. The animator integer "SetAnim" acts as the
 * input lock alongside Character.IsPlay. The animEnd family resets it and either advances the step
 * once no tile is active or replays the prompt.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;
using System;
using Sirenix.Utilities;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Random = UnityEngine.Random;

public class GameManage : SerializedMonoBehaviour
{
    /// <summary>
    /// 单例
    /// </summary>
    public static GameManage instance;
    /// <summary>
    /// Tile slots. init fills the first num[step] entries, and a slot's list position feeds the
    /// SetAnim value in DoRightCheck.
    /// </summary>
    public List<Character> allCharacters = new List<Character>();
    /// <summary>
    /// 第一位和第三位的对话文本
    /// </summary>
    public List<string> Characters = new List<string>();

    /// <summary>
    /// The names still to be asked in this round. UpdateRightChar draws from it at random and
    /// removes each draw, so each name is the target once.
    /// </summary>
    public List<string> repareChar = new List<string>();
    /// <summary>
    /// 第一位的动画状态
    /// </summary>
    public Animator player;
    /// <summary>
    /// 第二位的动画状态
    /// </summary>
    public Animation playerTwo;
    /// <summary>
    /// 音频播放器池
    /// </summary>
    public AudioManager AudioPlayer;
    /// <summary>
    /// 音频资源池
    /// </summary>
    public Dictionary<string, AudioClip> AudioClips;
    /// <summary>
    /// 文本背景
    /// </summary>
    public List<GameObject> flag = new List<GameObject>();
    public List<GameObject> TangYuan = new List<GameObject>();
    public List<GameObject> flag_end = new List<GameObject>();
    /// <summary>
    /// Backing field. Writing it directly skips the round setup that the CurrentStep setter
    /// performs.
    /// </summary>
    public int _currentStep;
    public string RightCharacter;

    public List<CharacterData> CharacterDatas;

    /// <summary>
    /// 读取的数据类
    /// </summary>
    public GameData data;

    /// <summary>
    /// 选中的正确字符
    /// </summary>
    private Character rightCharacter;

    /// <summary>
    /// Indexed [step][material slot] and copied onto every TangYuan renderer when the step changes.
    /// </summary>
    public Material[][] YanSe;

    public string[] names;

    /// <summary>
    /// The number of characters in each round. A prefix sum gives the round's offset into
    /// Characters and CharacterDatas; for example, num {3,2} at step 1 gives offset 3 and covers
    /// entries 3 and 4.
    /// </summary>
    public int[] num;

    public GameObject End;
    public bool isLook2;

    public float waitTime;
    public float waitTimeEnd;

    public Canvas[] cs;
    public GameObject GameEnd;

    public int index;

    /// <summary>
    /// 游戏开始后根据收集到的数据进行操作（多音字）
    /// </summary>
    public void GameStartFunc()
    {
        instance = this;
        allCharacters.ForEach(e => e.gameObject.SetActive(false));
        CharacterDatas = data.Characters.Select(e => e).ToList();
        // The ContainsKey check keeps the first clip for a repeated name, so Add never throws on a
        // duplicate.
        CharacterDatas.ForEach(e => { if (!AudioClips.ContainsKey(e.CharacterName)) AudioClips.Add(e.CharacterName, e.CharAudio); });
        Characters = CharacterDatas.Select(e => e.CharacterName).ToList();
        // This must come before the clip lookup below. Setting step 0 runs init and then
        // UpdateRightChar, which chooses RightCharacter.
        CurrentStep = 0;
        Character.Responding = false;
        PlayAudioClip(AudioClips[RightCharacter]);
        StartCoroutine(Responding());
    }
    /// <summary>
    /// 确保要等到文本读完后才能相应点击
    /// </summary>
    public IEnumerator Responding()
    {
        // Input is unlocked only after the prompt clip's full length in scaled time has passed.
        yield return new WaitForSeconds(AudioClips[RightCharacter].length);
        Character.Responding = true;
    }

    /// <summary>
    /// 重玩一遍（播放语音）
    /// </summary>
    public void TryAgain()
    {
        // Replays the prompt only when input is open, the animator is idle, no tile is locked and
        // a target is left.
        if (Character.Responding && player.GetInteger("SetAnim") == 0 && !Character.IsPlay && !RightCharacter.IsNullOrWhitespace())
        {
            Character.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
        else
            Debug.Log("动画播放中或者正在读" + Character.Responding.ToString() + "--" + player.GetInteger("SetAnim"));
    }

    /// <summary>
    /// 动画播放完毕后隐藏右侧文本，切换到下一轮对话
    /// </summary>
    public void animEnd()
    {
        // rightCharacter is set by DoRightCheck and stays null until the first right pick.
        if (rightCharacter != null)
        {
            rightCharacter.Hide();
        }

        player.SetInteger("SetAnim", 0);
        Character.IsPlay = false;
        // Find returns null once every tile is inactive, which means the round is done and the
        // step advances. Otherwise the prompt plays for the target that DoRightCheck already drew.
        if (allCharacters.Find(e => e.gameObject.activeSelf) == null)
        {

            CurrentStep++;
        }
        else
        {
            Character.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
            
    }
    /// <summary>
    /// Same as animEnd without hiding a tile, which suits the wrong-pick path where no tile is
    /// closed.
    /// </summary>
    public void animEndFalse()
    {
        player.SetInteger("SetAnim", 0);
        Character.IsPlay = false;
        if (allCharacters.Find(e => e.gameObject.activeSelf) == null)
        {

            CurrentStep++;
        }
        else
        {
            Character.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }

    }

            /// <summary>
    /// 播放动画时关闭当前字符
    /// </summary>
    public void animStart()
    {

        // Expects DoRightCheck to have set rightCharacter first.
        rightCharacter.Close();
    }

    public void animStartAndEnd()
    {
        animStart();
        animEnd();
    }
    /// <summary>
    /// 播放音频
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

    /// <summary>
    /// 初始化阶段
    /// </summary>
    void Start()
    {
        allCharacters.ForEach(e => e.gameObject.SetActive(false));
    }

    /// <summary>
    /// 播放完毕后开始游戏
    /// </summary>
    public void StartGame()
    {
        Character.IsPlay = false;
        AudioPlayer.Play(AudioClips["play1"], GameStartFunc);
    }

    public void InitAnimTwo()
    {
        // Play followed by Sample and Stop poses playerTwo at the start of "init" and leaves it
        // stopped.
        playerTwo.Play("init");
        playerTwo.Sample();
        playerTwo.Stop();
    }

    public void MiddleEnd()
    {
        if (playerTwo != null)
        {
            InitAnimTwo();
        }
        player.SetInteger("SetAnim", 0);
        // A new target must be drawn before its clip is looked up below.
        UpdateRightChar();
        Character.Responding = false;
        Character.IsPlay = false;
        PlayAudioClip(AudioClips[RightCharacter]);
        StartCoroutine(Responding());
    }

    public void playMidAudio()
    {
        // For steps after 0, the setter skips layout, so tiles are placed here before the clip for
        // names[step] plays.
        init();
        if (names.Length != 0)
        {
            PlayAudioClip(AudioClips[names[_currentStep]]);
        }
    }

    IEnumerator playMidAudioAndEnd()
    {
        // Waits waitTime, lays out tiles and plays the step clip, then reopens input through
        // MiddleEnd.
        yield return new WaitForSeconds(waitTime);
        playMidAudio();
        MiddleEnd();
    }

    public int CurrentStep
    {
        get
        {
            return _currentStep;
        }

        set
        {
            _currentStep = value;
            // Indices below num.Length are playable rounds, and any larger value ends the game.
            if (_currentStep < num.Length)
            {

                TangYuan.ForEach(e => {
                    // Each YanSe[step] row must not have more entries than the renderer has
                    // materials.
                    if (YanSe.Length != 0)
                    {
                       for (int i = 0; i < YanSe[_currentStep].Length; i++)
                        {
                            e.GetComponent<Renderer>().materials[i].CopyPropertiesFromMaterial(YanSe[_currentStep][i]);
                        }
                    }
                    
                });

                    // Prefix sum of the earlier rounds' counts: num {3,2,4} at step 2 gives 5.
                    int nums = 0;
                    for (int i = 0; i < _currentStep; i++)
                    {
                        nums += num[i];
                    }

                // GetRange throws if Characters has fewer than nums + num[step] entries.
                repareChar = Characters.GetRange(nums, num[_currentStep]);
                if (_currentStep > 0)
                {
                    // For later rounds, clicks stay locked while the "ToLook" transition plays.
                    // The tiles are laid out afterwards.
                    Character.IsPlay = true;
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
                if(isLook2)
                {
                    Character.IsPlay = true;
                    player.SetTrigger("ToLook2");
                }
                else
                {
                    // Invoke calls PlayVideo by name after waitTimeEnd seconds.
                    Invoke("PlayVideo", waitTimeEnd);
                }
                
            }
            
        }
    }

    public void PlayVideo()
    {
        // GameEndAudio is passed to the video player as the method to run.
        MoviePlayerManager_game.Instance.PlayVideoByVideoPath(GameEndAudio);
    }
    public void Back()
    {
        // GameObject.Find only returns active objects, so an inactive probe is left alone.
        if (GameObject.Find("Reflection Probe") != null)
        {
            DestroyImmediate(GameObject.Find("Reflection Probe"));
        }

        MoviePlayerManager_game.Instance.player.targetTexture = null;
        MoviePlayerManager_game.Instance.MovieScreen.texture = null;
        MoviePlayerManager_game.Instance.render = null;

        Resources.UnloadUnusedAssets();
        for (int i = 0; i < cs.Length; i++)
        {
            cs[i].enabled = false;
        }
        GameObject.Find("游戏").SetActive(false);
    }

    private void GameEndAudio()
    {
        if (playerTwo != null)
        {
            InitAnimTwo();
        }

        // Restores the step 0 colors and resets the flag objects for the end screen.
        TangYuan.ForEach(e => {
            for (int i = 0; i < YanSe[0].Length; i++)
            {
                e.GetComponent<Renderer>().materials[i].CopyPropertiesFromMaterial(YanSe[0][i]);
            }
        });

        flag.ForEach(e => e.gameObject.SetActive(true));
        flag_end.ForEach(e => e.SetActive(false));

        if (End != null)
        {
            End.SetActive(true);
        }
        GameEndFunc();
    }

    private void GameEndFunc()
    {
        GameEnd.SetActive(true);
    }

    public void InitScene()
    {
        SceneManager.LoadScene("scene");
    }

    /// <summary>
    /// 用户选择错的字符，播放错误音频
    /// </summary>
    internal void DoWrongCheck(int i)
    {
        // 99 marks a wrong pick. Any non-zero value blocks clicks until an animEnd method resets
        // it to 0.
        index = i;
        player.SetInteger("SetAnim", 99);
    }

    /// <summary>
    /// 用户在三个选择里面找到对的了
    /// </summary>
    internal void DoRightCheck(Character flag)
    {
        // Computes the round's offset the same way the setter does.
        int nums = 0;
        for (int i = 0; i < _currentStep; i++)
        {
            nums += num[i];
        }
        int _index = allCharacters.FindIndex(e => e == flag);
        // Gives each character a distinct animator value across rounds. For example, num {3,2} at
        // step 1 with slot 0 gives 1 + 0 + 3 = 4.
        player.SetInteger("SetAnim", _index + 1 + nums);
        rightCharacter = flag;
        // The next target is drawn now, so the prompt replayed in animEnd already asks for it.
        UpdateRightChar();
    }

    private void UpdateRightChar()
    {
        if (repareChar.Count != 0)
        {
            var name = repareChar[new System.Random().Next(repareChar.Count)];
            // Remove deletes the first equal string, so a repeated name leaves its other copy in
            // the pool.
            repareChar.Remove(name);
            RightCharacter = name;
        }
        else
        {
            // An empty name means the pool is used up, and TryAgain then refuses to replay.
            RightCharacter = "";
        }
    }

    /// <summary>
    /// Builds a random permutation of 0..n-1 for n = num[step] and places the tiles in that order.
    /// </summary>
    private void init()
    {
        int nums = 0;
        for (int i = 0; i < _currentStep; i++)
        {
            nums += num[i];
        }
        //对于相应对话状态
        //所有字符加入拾取队列
        int[] initPickArray = new int[num[_currentStep]];
        for (int i = 0; i < initPickArray.Length; i++)
        {
            initPickArray[i] = i;
        }

        //拾取后数据
        int[] pickedDataArray = new int[num[_currentStep]];
        int idx = 0, loop = 0, itemp = 0;
        //从原始队列中循环拾取数据
        while (loop < num[_currentStep])
        {
            int leftNum = num[_currentStep] - loop;//还剩下的数据数量
            // Random.Range with int arguments excludes the maximum, so idx falls among the leftNum
            // entries not yet picked.
            idx = Random.Range(0, leftNum);
            pickedDataArray[itemp++] = initPickArray[idx];
            loop++;
            //交换拾取下标位置数据->与最后一位数据交换
            initPickArray[idx] = initPickArray[leftNum - 1];
        }

        for (int i = 0; i < num[_currentStep]; i++)
        {
            print("随机后" + pickedDataArray[i]);
        }

        GetLuaClick1();

        for (int i = 0; i < num[_currentStep]; i++)
        {
            // Matches repareChar[p] with CharacterDatas[p + nums]. That holds only while
            // repareChar is still the full round slice, so init has to run before UpdateRightChar
            // removes anything.
            allCharacters[i].Init(repareChar[pickedDataArray[i]], CharacterDatas[pickedDataArray[i] + nums].NormalSpritePath);
            allCharacters[i].gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Each GetLuaClickN calls StartOnClickN on the attached LuaBehaviour and does nothing when
    /// there is none.
    /// </summary>
    public void GetLuaClick1()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().StartOnClick1();
        }
    }

    public void GetLuaClick2()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().StartOnClick2();
        }
    }

    public void GetLuaClick3()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().StartOnClick3();
        }
    }

    public void GetLuaClick4()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().StartOnClick4();
        }
    }

    public void GetLuaClick5()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().StartOnClick5();
        }
    }

    public void GetLuaClick6()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().StartOnClick6();
        }
    }

    public void GetLuaClick7()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().StartOnClick7();
        }
    }

    public void GetLuaClick8()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().StartOnClick8();
        }
    }

    public void GetLuaClick9()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().StartOnClick9();
        }
    }
}
