/*
 * Runs a picture-matching round in steps. StartGame plays "play1", then "play2", then
 * GameStartFunc. GameStartFunc loads the character data, merges each character's clip into
 * AudioClips under its name and sets CurrentStep to 0. The CurrentStep setter takes that step's
 * slice of names into repareChar, and for step 0 it shows shuffled tiles and picks RightCharacter.
 * Prompts play with the static Character_Dog.Responding held false until the clip ends.
 * DoRightCheck drives the animator, whose animStart and animEnd calls close the matched tile and
 * either replay the prompt or advance the step. After the last step a video plays, then the end
 * screen.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Object = System.Object;
using UnityEngine.Video;
using UnityEngine.UI;

public class GameManage_Dog : SerializedMonoBehaviour
{
    /// <summary>
    /// Assigned in GameStartFunc, not Awake, so it is unset until a game has started.
    /// </summary>
    public static GameManage_Dog instance;
    //人物
    public List<Character_Dog> allCharacters = new List<Character_Dog>();

    //动画控制
    public Animator player;
    public AudioManager AudioPlayer;
    public Dictionary<string, AudioClip> AudioClips;
    /// <summary>
    /// Indexes num, matert and names. Each must have an entry for every step that is reached.
    /// </summary>
    public int _currentStep = 0;
    //读的文本（存储当前描述的人物，由程序动态修改）
    public string RightCharacter;//对的人物

    //全部人物的列表
    public List<string> Characters = new List<string>();

    //数据存储
    public List<CharacterData> CharacterDatas;
    public GameData data;
    //数据
    Character_Dog rightCharacter;
    public string[] names;
    /// <summary>
    /// Tile count per step. The sum of earlier entries gives a step's offset into Characters and
    /// CharacterDatas.
    /// </summary>
    public int[] num;
    //结束背景图片
    public GameObject End;
    public GameObject[] qiu;
    public Material[] matert;
    public float waitTime;
    public float waitTimeEnd;
    public Canvas[] cs;
    public GameObject GameEnd;
    public void GameStartFunc()
    {
        instance = this;
        allCharacters.ForEach(e => e.gameObject.SetActive(false));
        //读取数据
        CharacterDatas = data.Characters.Select(e => e).ToList();
        CharacterDatas.ForEach(e =>
        {
            // Only absent names are added, so a name already in AudioClips keeps its existing
            // clip.
            if (!AudioClips.ContainsKey(e.CharacterName))
                AudioClips.Add(e.CharacterName, e.CharAudio);
        });
        Characters = CharacterDatas.Select(e => e.CharacterName).ToList();
        // The setter for step 0 shows the tiles and picks RightCharacter. It must therefore run
        // before the prompt below reads AudioClips[RightCharacter].
        CurrentStep = 0;
        //检测
        Character_Dog.Responding = false;
        PlayAudioClip(AudioClips[RightCharacter]);
        StartCoroutine(Responding());
    }

    public IEnumerator Responding()
    {
        // Keeps input blocked for exactly the prompt's length before enabling presses.
        yield return new WaitForSeconds(AudioClips[RightCharacter].length);
        Character_Dog.Responding = true;
    }

    /// <summary>
    /// 再次播放
    /// </summary>
    public void TryAgain()
    {
        // Replays only while idle: presses enabled, SetAnim 0, no animation locked, and a name
        // left to ask for.
        if (Character_Dog.Responding && player.GetInteger("SetAnim") == 0 && !Character_Dog.IsPlay && !RightCharacter.IsNullOrWhitespace())
        {
            Character_Dog.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
        else
        {
            Debug.Log("动画播放中或者正在读" + Character_Dog.Responding + "--" + player.GetInteger("SetAnim"));
        }
    }

    /// <summary>
    /// 播放结束，给animation调用
    /// </summary>
    public void animEnd()
    {
        //无论如何先隐藏图标
        if (rightCharacter != null)
        {
            rightCharacter.Hide();
        }
        player.SetInteger("SetAnim", 0);
        Character_Dog.IsPlay = false;

        // When animStart has closed the last visible tile, no tile is active and the next step
        // begins. Otherwise the next prompt plays.
        if (allCharacters.Find(e => e.gameObject.activeSelf) == null)//无可显示人物，下一关
        {
            CurrentStep++;
        }
        else
        {
            //继续
            Character_Dog.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
    }

    /// <summary>
    /// 播放开始，给animation调用
    /// </summary>
    public void animStart()
    {
        rightCharacter.Close();
    }

    /// <summary>
    /// Keeps the order Close then animEnd, so the closed tile is already inactive when animEnd
    /// counts visible tiles.
    /// </summary>
    public void animStartAndEnd()
    {
        animStart();
        animEnd();
    }

    public void PlayAudioClip(AudioClip clip)
    {
        AudioPlayer.Play(clip);
    }
    private void PlayAudioClip2(AudioClip clip)
    {
        AudioPlayer.Play2(clip);
    }
    private void Start()
    {
        //默认隐藏所有图标
        allCharacters.ForEach(e => e.gameObject.SetActive(false));
    }

    public void StartGame()
    {
        Character_Dog.IsPlay = false;
        AudioPlayer.Play(AudioClips["play1"], () =>
        {
            AudioPlayer.Play(AudioClips["play2"], GameStartFunc);
        });
    }

    public void MiddleEnd()
    {
        player.SetInteger("SetAnim", 0);
        UpdateRightChar();
        Character_Dog.Responding = false;
        Character_Dog.IsPlay = false;
        PlayAudioClip(AudioClips[RightCharacter]);
        StartCoroutine(Responding());
    }

    public void playMidAudio()
    {
        for (int i = 0; i < qiu.Length; i++)
        {
            // Every qiu object gets the material for the current step.
            qiu[i].GetComponent<MeshRenderer>().material = matert[_currentStep];
        }
        // init must run before MiddleEnd's UpdateRightChar, because removing a name from
        // repareChar would shift the indices that init reads.
        init();
        if (names.Length != 0)
        {
            PlayAudioClip(AudioClips[names[_currentStep]]);
        }
    }

    private IEnumerator playMidAudioAndEnd()
    {
        yield return new WaitForSeconds(waitTime);
        playMidAudio();
        MiddleEnd();
    }
    /// <summary>
    /// 当前进度的getset
    /// </summary>
    public int CurrentStep
    {
        set
        {
            _currentStep = value;
            // Example: with num = {3, 4}, step 1 gives first = 3 and repareChar =
            // Characters[3..6]. Step 2 is past the end, so the video is scheduled instead.
            if (_currentStep < num.Length)
            {
                //初始化计算首元素
                int first = 0;
                for (int i = 0; i < _currentStep; i++)
                {
                    first += num[i];
                }
                repareChar = Characters.GetRange(first, num[_currentStep]);
                //下一步注释。除了第一个循环，第二个循环的第一个动画播放在下面动画之后
                if (_currentStep > 0)//播放
                {
                    // For later steps, input is locked and the "ToLook" trigger starts the
                    // animator. Tiles are not set up here.
                    Character_Dog.IsPlay = true;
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
                // Runs PlayVideo by name after waitTimeEnd seconds.
                Invoke("PlayVideo", waitTimeEnd);
                //结束

            }
        }
        get
        {
            return _currentStep;
        }

    }
    
    public void Back()
    {
        MoviePlayerManager_game.Instance.player.targetTexture = null;
        MoviePlayerManager_game.Instance.MovieScreen.texture = null;
        MoviePlayerManager_game.Instance.render = null;
        Resources.UnloadUnusedAssets();
        for (int i = 0; i < cs.Length; i++)
        {
            cs[i].enabled = (false);
        }
        // GameObject.Find only returns active objects, so the object with this name must be active
        // or this line throws.
        GameObject.Find("游戏").SetActive(false);
    }
    public void PlayVideo()
    {
        // GameEndAudio is handed over as the callback.
        MoviePlayerManager_game.Instance.PlayVideoByVideoPath(GameEndAudio);
    }
    void GameEndAudio()
    {
        for (int i = 0; i < qiu.Length; i++)
        {
            qiu[i].GetComponent<MeshRenderer>().material = matert[0];
        }
        flag.ForEach(e => e.gameObject.SetActive(true));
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

    /// <summary>
    /// 刷新
    /// </summary>
    public void InitScene()
    {
        SceneManager.LoadScene("scene");
    }

    internal void DoWrongCheck()
    {
        player.SetInteger("SetAnim", 99);
    }

    internal void DoRightCheck(Character_Dog flag)
    {
        //计算偏移量
        int first = 0;
        // Same offset as in the CurrentStep setter. Example: num = {3, 4} at step 1 gives first =
        // 3, so tile index 2 sets SetAnim to 2 + 1 + 3 = 6. Tile 0 at step 0 gives 1, so every
        // value is positive and never clashes with 0 (idle) or 99 (wrong).
        for (int i = 0; i < _currentStep; i++)
        {
            first += num[i];
        }

        var flagIndex = allCharacters.FindIndex(e => e == flag);
        player.SetInteger("SetAnim", flagIndex + 1 + first);
        rightCharacter = flag;
        // The next name is drawn immediately. When none remain, RightCharacter becomes "", and
        // animEnd then finds no active tiles once this tile is closed.
        UpdateRightChar();
    }

    private void UpdateRightChar()
    {
        if (repareChar.Count != 0)
        {
            var random = new System.Random();
            // Draws a random remaining name and removes it, so each name in the step is asked for
            // once.
            var nextChar = repareChar[random.Next(repareChar.Count)];
            repareChar.Remove(nextChar);
            RightCharacter = nextChar;
        }
        else
        {
            RightCharacter = "";
        }
    }
    public List<string> repareChar = new List<string>();
    //结束背景图片
    public List<GameObject> flag = new List<GameObject>();

    void init()
    {
        int first = 0;
        for (int i = 0; i < _currentStep; i++)
        {
            first += num[i];
        }
        //生成一个存储数组
        int[] original = new int[num[_currentStep]];
        //数组
        for (int i = 0; i < original.Length; i++)
        {
            original[i] = i;
        }
        //数组
        int[] result = new int[num[_currentStep]];
        int c = 0;
        int pick = 0;

        int n = 0;
        // Builds a random order of 0..count-1 by swapping the last unused value into each picked
        // slot. For count 3: original {0,1,2}, pick 1 gives result[0]=1 and {0,2,2}. Pick 0 gives
        // result[1]=0 and {2,2,2}. The last pick gives result[2]=2, so the order is {1,0,2}.
        while (n < num[_currentStep])
        {
            int temp = num[_currentStep] - n;
            pick = UnityEngine.Random.Range(0, temp);
            result[n++] = original[pick];
            ++c;
            original[pick] = original[temp - 1];
        }
        for (int j = 0; j < num[_currentStep]; j++)
        {
            print("随机后" + result[j]);
        }
        //完成随机计算

        for (int k = 0; k < num[_currentStep]; k++)
        {
            // Tile k gets the name and texture of the same shuffled character, because repareChar
            // starts at offset first in Characters. This needs at least num[_currentStep] tiles in
            // allCharacters.
            allCharacters[k].Init(repareChar[result[k]], CharacterDatas[result[k] + first].NormalSpritePath);
            allCharacters[k].gameObject.SetActive(true);
        }
    }

    private Texture loadFile(string filePath, int width, int height)
    {
        FileStream fileStream = new FileStream(filePath, FileMode.Open);
        fileStream.Seek(0, SeekOrigin.Begin);

        byte[] bytes = new byte[fileStream.Length];

        fileStream.Read(bytes, 0, (int)fileStream.Length);

        fileStream.Flush();
        fileStream.Close();

        Texture2D texture = new Texture2D(width, height);
        // LoadImage replaces the texture's size with the image's own, so width and height only set
        // the starting size.
        texture.LoadImage(bytes);

        return texture;
    }
    private void Update()
    {
    }
}
