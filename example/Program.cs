// The host's part: builds the scene in code, as Unity loads it, and runs the frames.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds every object inactive, so no Awake runs while components are added and wired, and then
/// activates them all at the end.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Copied into addon_daeri during Load, so it must be set before Load; a later change does not
    /// reach the existing component.
    /// </summary>
    public static string address;

    public static void Load()
    {
        // Destroy removes each object from Engine.objects, so the list is copied before the loop;
        // behaviours that were awake get OnDestroy.
        foreach (GameObject old in Engine.objects.ToArray()) Object.Destroy(old);
        List<GameObject> made = new List<GameObject>();
        // Creates an inactive object and records it for the activation loop, so AddComponent on it
        // triggers no Awake yet.
        GameObject Make(string name)
        {
            GameObject o = new GameObject(name);
            o.SetActive(false);
            made.Add(o);
            return o;
        }
        // A missing file gives null, which leaves the AudioSource without a clip.
        AudioClip Clip(string name) => Resources.Load<AudioClip>("Res/sound/" + name);

        GameObject go = Make("Addon");
        addon a = go.AddComponent<addon>();
        a.www = go.AddComponent<addon_www>();
        a.social = go.AddComponent<addon_social>();
        a.setting = go.AddComponent<addon_setting>();
        a.daeri = go.AddComponent<addon_daeri>();
        a.daeri.address = address;
        a.facebook = go.AddComponent<addon_facebook>();
        a.iap = go.AddComponent<addon_iap>();
        // This must be added before activation: addon_iap.Awake fetches it with GetComponent, and
        // on an already active object that Awake would have run one line earlier and found
        // nothing.
        go.AddComponent<addon_iap_unity>();
        go.AddComponent<addon_review>();
        go.AddComponent<addon_igaworks>();
        go.AddComponent<addon_sendbird>().list_message_max = 50;

        Make("Player").AddComponent<player>();
        Make("Data").AddComponent<data>();

        go = Make("UI");
        ui u = go.AddComponent<ui>();
        u.warning.text = go.AddComponent<Text>();
        u.warning.text_yes = go.AddComponent<Text>();
        u.warning.text_no = go.AddComponent<Text>();
        u.alert.text = go.AddComponent<Text>();
        u.loading.spinner = Make("Spinner");

        go = Make("Sound");
        sound s = go.AddComponent<sound>();
        s.ambient = go.AddComponent<AudioSource>();
        s.ambient.clip = Clip("ambient");
        s.ambient.loop = true;
        s.ambient_move = go.AddComponent<AudioSource>();
        s.ambient_move.clip = Clip("hum");
        s.ambient_move.loop = true;
        s.ambient_move.volume = 0f;
        s.sfx = go.AddComponent<AudioSource>();
        s.mixer = new AudioMixer();
        s.group_ambient = s.ambient.outputAudioMixerGroup = new AudioMixerGroup();
        s.group_bgm = new AudioMixerGroup();
        s.group_sfx = s.sfx.outputAudioMixerGroup = new AudioMixerGroup();

        go = Make("Camera");
        Camera c = go.AddComponent<Camera>();
        go.AddComponent<cam>();
        CubemapMng m = go.AddComponent<CubemapMng>();
        m.targetCamera = c;
        m.cubemap = new Cubemap();
        Ambient_Controller ac = go.AddComponent<Ambient_Controller>();
        ac.MainCam = c;
        ac.cubemapMng = m;
        ac.skyEnd = Make("SkyEnd").AddComponent<SpriteRenderer>();
        ac.diff_Sum_Max = 0.5f;
        ac.color_sky = new Color(0.2f, 0.2f, 0.2f, 1f);
        ac.color_skyEnd = new Color(0.1f, 0.1f, 0.3f, 1f);
        ac.color_ambient = new Color(0.5f, 0.5f, 0.5f, 1f);

        go = Make("Ship");
        go.AddComponent<Animator_material>().materials = new[] { new Animator_material.Animator_materail_pair {
            meshRenderer = go.AddComponent<MeshRenderer>(), color_name = "_Color" } };
        go.GetComponent<MeshRenderer>().sharedMaterial = new Material();
        go.AddComponent<Animator_paramSetter>();

        Animator_particles p = Make("Particles").AddComponent<Animator_particles>();
        p.particles.Add(Make("Spark").AddComponent<ParticleSystem>());
        p.particles.Add(Make("Smoke").AddComponent<ParticleSystem>());

        Make("Click").AddComponent<sound_onEnable>().clip = Clip("click");
        Make("Button").AddComponent<sound_player>().sfx = Clip("button");

        // Activation follows creation order; on each object, every component gets Awake and then
        // OnEnable. Start waits for the first Engine.Frame.
        foreach (GameObject o in made) o.SetActive(true);
    }
}

public static class Program
{
    public static void Main()
    {
        Scene.address = new daeri.Server().address;
        Scene.Load();
        // ReadLine runs on a pool thread, so the frame loop continues until Enter completes the
        // task.
        Task<string> enter = Task.Run(Console.ReadLine);
        Console.WriteLine("Running; press Enter to quit.");
        while (!enter.IsCompleted)
        {
            // Game time advances by a fixed 1/60 s per loop however long the loop really takes, so
            // WaitForSeconds(1) resumes after about 60 loops.
            Engine.Frame(1f / 60f);
            Thread.Sleep(16);
        }
        // Sends OnApplicationQuit to behaviours on active objects, then writes PlayerPrefs to
        // disk.
        Engine.Quit();
    }
}
