/*
 * Drives the rounds of a listen-and-find game with Character_Zhu tiles. StartGame plays two intro
 * clips and then GameStartFunc, which loads the character data, registers its audio and sets
 * CurrentStep to 0. GameStartFunc also adds an animEnd event at the end of every Animator clip
 * whose name contains pass or wrong, so finishing those animations drives the loop. Each step
 * recolours the TangYuan objects from YanSe, shuffles a slice of Characters onto the tiles and
 * plays a random target. Once every tile is closed the step advances, and past the last step the
 * ending video plays.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class GameManage_Zhu: SerializedMonoBehaviour
{
    public static GameManage_Zhu instance;
    
    public Animator player;
    private RuntimeAnimatorController rac;

    public AudioManager AudioPlayer;

    public List<Character_Zhu> allCharacters = new List<Character_Zhu>();

    public Dictionary<string, AudioClip> AudioClips;
    
    public List<string> Characters = new List<string>();

    public List<string> repareChar = new List<string>();

    public int _currentStep;//记录流程 

    public string RightCharacter;//设置正确的字体

    public List<CharacterData> CharacterDatas;

    public GameData data;

    private Character_Zhu rightCharacter;//记录正确的字体

    public Material[][] YanSe;//记录糖圆颜色
    public string[] names;//字体顺序

    public int[] num;//每组个数
     
    public GameObject End;
    public List<GameObject> TangYuan = new List<GameObject>();

    public List<GameObject> flag = new List<GameObject>();

    public float waitTime;
    public float waitTimeEnd;

    public void GameStartFunc()
    {
        instance = this;
        allCharacters.ForEach((Character_Zhu e) =>
        {
            e.gameObject.SetActive(false);
        });
        rac = player.runtimeAnimatorController;
        // Both branches add the same event at e.length, the last moment of the clip, so animEnd
        // runs as a pass or wrong animation finishes.
        rac.animationClips.ToList().ForEach((e) =>
        {
            if (e.name.Contains("pass"))
            {
                AnimationEvent evt = new AnimationEvent();

                evt.functionName = "animEnd";

                evt.time = e.length ;

                e.AddEvent(evt);                
            }
            else if (e.name.Contains("wrong"))
            {
                AnimationEvent evt = new AnimationEvent();

                evt.functionName = "animEnd";

                evt.time = e.length;

                e.AddEvent(evt);
            }
        });
        // Copies data.Characters into a new list; for a name that appears twice, AudioClips keeps
        // the first clip.
        CharacterDatas = data.Characters.Select((e) => { return e; }).ToList();
        CharacterDatas.ForEach((e) => 
        {
            if (!AudioClips.ContainsKey(e.CharacterName))
            {
                AudioClips.Add(e.CharacterName,e.CharAudio);
            }
        });

        Characters = CharacterDatas.Select((e) => { return e.CharacterName; }).ToList();        
        // Setting step 0 lays out the tiles and picks RightCharacter, which the next lines use as
        // an AudioClips key.
        CurrentStep = 0;
        Character_Zhu.Responding = false;

        this.PlayAudioClip(AudioClips[RightCharacter]);

        StartCoroutine(Responding());
    }
    /// <summary>
    /// Reopens clicks once the target clip's length has passed; the clip is looked up when
    /// StartCoroutine runs.
    /// </summary>
    public IEnumerator Responding()
    {
        yield return new WaitForSeconds(AudioClips[RightCharacter].length);

        Character_Zhu.Responding = true;
    }

    public void TryAgain()
    {
        // Replays the target only when clicks are open, SetAnim is 0, no click is running and a
        // target remains.
        if (Character_Zhu.Responding && player.GetInteger("SetAnim") == 0 && !Character_Zhu.IsPlay && !RightCharacter.IsNullOrWhitespace())
        {
            Character_Zhu.Responding = false;

            this.PlayAudioClip(AudioClips[RightCharacter]);

            StartCoroutine(Responding());
        }
        else
        {
            Debug.Log("动画播放中或者正在读" + Character_Zhu.Responding.ToString() + "--" + player.GetInteger("SetAnim"));
        }
    }

    public void animEnd()//检测流程是否结束
    {
        if (rightCharacter != null)
        {
            rightCharacter.Hide();
        }
        player.SetInteger("SetAnim", 0);
        Character_Zhu.IsPlay = false;

        // Closed tiles are inactive, so no active tile means the step is solved; otherwise the
        // target picked in DoRightCheck is played.
        if (allCharacters.Find((e) => { return e.gameObject.activeSelf; }) == null)
        {
            CurrentStep += 1;
        }
        else
        {
            Character_Zhu.Responding = false;

            this.PlayAudioClip(AudioClips[RightCharacter]);

            StartCoroutine(Responding());
        }             
    }
    public void animStart()
    {
        // Close deactivates the solved tile, which lets animEnd find an empty board.
        rightCharacter.Close();
    }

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

    // Start is called before the first frame update5
    void Start()
    {
        allCharacters.ForEach((Character_Zhu e) =>
        {
            e.gameObject.SetActive(false);
        });
    }

    public void StartGame()
    {
        Character_Zhu.IsPlay = false;

        AudioPlayer.Play(AudioClips["play1"], () => 
        {
            AudioPlayer.Play(AudioClips["play2"],GameStartFunc);
        });        
    }

    public void MiddleEnd()
    {
        player.SetInteger("SetAnim", 0);
        UpdateRightChar();
        Character_Zhu.Responding = false;
        Character_Zhu.IsPlay = false;
        this.PlayAudioClip(AudioClips[RightCharacter]);
        StartCoroutine(Responding());
    }

    public void playMidAudio()
    {
        this.init();

        if (names.Length != 0)
        {
            this.PlayAudioClip(AudioClips[names[_currentStep]]);
        }
    }
    /// <summary>
    /// Waits waitTime, lays out the step's tiles and plays names[_currentStep], then MiddleEnd
    /// picks and plays a target. init must run first because it indexes repareChar by position
    /// before a target is removed.
    /// </summary>
    IEnumerator playMidAudioAndEnd()
    {
        yield return new WaitForSeconds(waitTime);
        this.playMidAudio();
        this.MiddleEnd();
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

            if (_currentStep < num.Length)
            {
                // Every TangYuan takes this step's colours, with material slot i copying
                // YanSe[step][i]. An empty YanSe skips this; otherwise YanSe needs a row for each
                // step, and each renderer needs at least that many slots.
                TangYuan.ForEach((e) => 
                {
                    if (YanSe.Length != 0)
                    {
                        for (int i = 0; i < YanSe[_currentStep].Length; i++)
                        {
                            // Renderer.materials hands back this renderer's own material
                            // instances, so other objects using the source materials keep their
                            // colours.
                            e.GetComponent<Renderer>().materials[i].CopyPropertiesFromMaterial(YanSe[_currentStep][i]);
                        }
                    }
                    
                });

                // sum is the offset of this step's slice in Characters; with num {3, 4}, step 1
                // gives sum 3 and takes positions 3 to 6.
                int sum = 0;

                for (int i = 0; i < _currentStep; i++)
                {
                    sum += num[i];
                }

                repareChar = Characters.GetRange(sum, num[_currentStep]);

                // Later steps only block clicks and fire ToLook; unlike step 0 they neither lay
                // out tiles nor pick a target here.
                if (_currentStep > 0)
                {
                    Character_Zhu.IsPlay = true;

                    player.SetTrigger("ToLook");
                }
                else
                {
                    this.init();

                    UpdateRightChar();//随机读一个字
                }
            }
            else
            {
                // Past the last group the ending video starts after waitTimeEnd seconds.
                Invoke("PlayVideo", waitTimeEnd);
            }
        }

    }
    
    public Canvas[] cs;

    public void Back()
    {
        // Drops the movie player's texture references before unloading unused assets, then hides
        // every canvas in cs and the object named 游戏.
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
    public void PlayVideo()
    {
        MoviePlayerManager_game.Instance.PlayVideoByVideoPath(GameEndAudio);
    }

    public void GameEndAudio()
    {
        // Puts the step 0 colours back on every TangYuan for the ending.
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

        flag.ForEach((GameObject e) =>
        {
            e.gameObject.SetActive(true);
        });

        if (End != null)
        {
            End.SetActive(true);
        }

        this.GameEndFunc();
    }
    public GameObject GameEnd;
    private void GameEndFunc()
    {
        GameEnd.SetActive(true);
    }

    public void InitScene()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("scene");

    }

    internal void DoWrongCheck()
    {
        player.SetInteger("SetAnim", 99);
    }

    internal void DoRightCheck(Character_Zhu flag)
    {
        int sum = 0;

        for (int i = 0; i < _currentStep; i++)
        {
            sum += num[i];
        }

        var index = allCharacters.FindIndex((e) => { return e == flag; });                

        // Each tile of each step gets its own value: slot index + 1 + tiles in earlier steps; with
        // num {3, 4}, slot 2 in step 1 sets SetAnim to 6.
        player.SetInteger("SetAnim", index + 1 + sum);

        rightCharacter = flag;

        // The next target is picked while the animation plays, so animEnd can play it at once; an
        // empty string means none are left.
        UpdateRightChar();//获取下一个正确答案
    }

    void UpdateRightChar()
    {
        if (repareChar.Count != 0)
        {
            // Picks uniformly among unused names; Remove drops the first equal entry, so a
            // duplicated name stays available once more.
            string str = repareChar[new System.Random().Next(repareChar.Count)];

            repareChar.Remove(str);

            RightCharacter = str;
        }
        else
        {
            RightCharacter = "";
        }
    }

    private void init()
    {
        int sum = 0;

        for (int i = 0; i < _currentStep; i++)
        {
            sum += num[i];
        }

        int[] array = new int[num[_currentStep]];//声明容器数量
        for (int j = 0; j < array.Length; j++)
        {
            array[j] = j;
        }
        int[] temp = new int[num[_currentStep]];
        int index = 0;//索引变量
        int i1 = 0;//循环变量
        int count = 0;//计数随机个数数组的下标值
        // Partial Fisher–Yates: each pass takes a random entry from the first n-i1 entries and
        // refills its slot with the last of them. With n = 3, picks 1, 0, 0 give temp [1,0,2].
        while (i1 < num[_currentStep])
        {
            int temp_i = num[_currentStep] - i1;//数组中不关键元素，是将已随机出来的哦数赋值到前面
            index = UnityEngine.Random.Range(0, temp_i);//可随机的关键数据个数
            temp[count++] = array[index];//下值赋值到数组中
            i1++;
            array[index] = array[temp_i - 1];
        }

        for (int i = 0; i < num[_currentStep]; i++)
        {
            print("随机后" + temp[i]);
        }

        for (int i = 0; i < num[_currentStep]; i++)
        {
            // Slot i gets name repareChar[temp[i]] and the data entry at that position within the
            // whole list; allCharacters needs at least num[_currentStep] tiles.
            allCharacters[i].Init(repareChar[temp[i]], CharacterDatas[temp[i] + sum].NormalSpritePath);

            allCharacters[i].gameObject.SetActive(true);
        }
    }    

    Texture loadFile(string filePath, int width, int height)
    {

        FileStream fileStream = new FileStream(filePath, FileMode.Open);

        fileStream.Seek(0, SeekOrigin.Begin);

        byte[] bytes = new byte[fileStream.Length];

        fileStream.Read(bytes, 0, (int)fileStream.Length);

        fileStream.Flush();

        fileStream.Close();

        Texture2D texture2D = new Texture2D(width, height);

        // LoadImage resizes the texture to the image, so the width and height given above are only
        // a start.
        texture2D.LoadImage(bytes);

        return texture2D;

    } // Update is called once per frame
    void Update()
    {

    }
}
