// The Unity host's part: the game panel's own objects (StudyContent/游戏), shown over the mini-game
// while it runs, as the editor would have saved them. The camera glides in (CameraTween) and zooms
// (CameraTween_distance), each re-armed by its EnableScript when the panel shows again; a cloud
// drifts (LeftRight) and a balloon bobs (UpDown); a voice greets (PlayVideoPro); a video poster
// holds an early frame (VideoStop) and plays while shown (PlayVideo); a model is scripted in Lua
// (LuaBehaviour running model.lua, the host's data) with nine buttons.
using System;
using System.IO;
using LuaTest;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

public static class GamePanel
{
    static GameObject At(GameObject parent, string name, float x, float y, params Type[] comps)
    {
        var g = new GameObject(name, comps);
        g.transform.SetParent(parent.transform, false);
        g.transform.position = new Vector3(x, y, 0);
        return g;
    }

    public static void Build(GameObject panel)
    {
        var cam = Object.FindObjectOfType<Camera>().gameObject;
        var move = At(panel, "CameraMove", 0, 0, typeof(CameraTween), typeof(EnableScript)).GetComponent<CameraTween>();
        move.camera1 = cam;
        move.point = new Vector3(0, 2, -10);
        move.speed = 5;
        var zoom = At(panel, "CameraZoom", 0, 0, typeof(CameraTween_distance), typeof(EnableScript_distance)).GetComponent<CameraTween_distance>();
        zoom.IsOrthogonality = zoom.IsBig = true;
        zoom.camera2 = cam;
        zoom.value = 4.5f;

        var cloud = At(panel, "Cloud", 100, 300, typeof(Image), typeof(LeftRight)).GetComponent<LeftRight>();
        cloud.posS = At(panel, "CloudStart", 100, 300);
        cloud.posE = At(panel, "CloudEnd", -100, 300);
        At(panel, "Balloon", -200, 0, typeof(Image), typeof(UpDown));

        var voice = At(panel, "Voice", 0, 0, typeof(AudioSource), typeof(PlayVideoPro)).GetComponent<PlayVideoPro>();
        voice.audioS = voice.GetComponent<AudioSource>();
        voice.audioC = AudioClip.Create("欢迎", 44100 * 3, 1, 44100, false);
        voice.b = true;

        var poster = At(panel, "Poster", 0, 0, typeof(RawImage), typeof(VideoPlayer), typeof(PlayVideo), typeof(VideoStop));
        var player = poster.GetComponent<PlayVideo>().player = poster.GetComponent<VideoPlayer>();
        player.url = Application.streamingAssetsPath + "/yx.mp4";
        var play = At(poster, "Play", 0, 0, typeof(Image), typeof(Button)).GetComponent<Button>();
        play.onClick.AddPersistentListener(player, "Play");

        var model = At(panel, "Model", 0, 0, typeof(AudioSource));
        model.GetComponent<AudioSource>().playOnAwake = false;
        var lua = model.AddComponent<LuaBehaviour>();
        var cube = At(model, "Cube", 0, 0, typeof(MeshRenderer));
        cube.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { name = "white" };
        lua.allGameObject = new[] { new AllGameObject { name = "Cube", gObject = cube }, new AllGameObject { name = "Label", gObject = At(model, "Label", 0, 0, typeof(Text)) } };
        lua.modelAudioClip = new[] { new ModelAudioClip { name = "ding", audioClip = AudioClip.Create("ding", 44100, 1, 44100, false) } };
        lua.modelMaterial = new[] { new ModelMaterial { name = "red", material = new Material(Shader.Find("Standard")) { name = "red", color = Color.red } } };
        lua.LuaBehaviourName = "model";
        lua.luaScript = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "model.lua")));
        for (int i = 1; i <= 9; i++)
        {
            var b = At(model, "B" + i, 0, 0, typeof(Image), typeof(Button)).GetComponent<Button>();
            At(b.gameObject, "Text", 0, 0, typeof(Text)).GetComponent<Text>().text = i.ToString();
            b.onClick.AddPersistentListener(lua, "StartOnClick" + i);
        }
    }
}
