/*
 * Checks scene components frame by frame: Ambient_Controller feeding sky colours to the camera,
 * fog, sprite and a baked cubemap, the material and animator parameter helpers, particle indexing,
 * and the sound manager's effects, channels, mixer volumes and fades. Each test loads a fresh
 * scene through Play.Load and advances frames at 1/60 s unless told otherwise. Frame counts are
 * therefore times: for example, 31 frames is about 0.52 s.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class SceneTests
{
    static Color Grey(float v) => new Color(v, v, v, 1f);

    [Fact]
    public void Sky_colours_reach_camera_fog_and_sprite_and_a_large_change_bakes_the_cubemap()
    {
        Play.Load();
        Play.Frames(1);
        Ambient_Controller ac = Ambient_Controller.ins;
        // The colours are changed after the first frame, so the next frame is the one that must
        // carry them to camera, fog and sprite.
        ac.color_sky = Grey(0.4f);
        ac.color_skyEnd = Grey(0.6f);
        Play.Frames(1);
        Assert.Equal(Grey(0.4f), ac.MainCam.backgroundColor);
        Assert.Equal(Grey(0.4f), RenderSettings.fogColor);
        Assert.Equal(Grey(0.6f), ac.skyEnd.color);
        Assert.Equal(ac.color_ambient, RenderSettings.ambientSkyColor);
        // The bake trails the colour change by a frame: right after it the cubemap pixel still
        // differs, and one frame later it holds the camera's grey.
        Assert.NotEqual(Grey(0.4f), ac.cubemapMng.cubemap.GetPixel(CubemapFace.PositiveX, 0, 0));
        Play.Frames(1);
        Assert.Equal(Grey(0.4f), ac.cubemapMng.cubemap.GetPixel(CubemapFace.PositiveX, 0, 0));
    }

    [Fact]
    public void Alpha_only_changes_apply_without_baking_and_Refresher_UI_runs_the_update_until_the_scene_goes()
    {
        Play.Load();
        Ambient_Controller ac = Ambient_Controller.ins;
        ac.color_sky = new Color(0.2f, 0.2f, 0.2f, 0f);
        // Invoking Refresher.UI runs the controller's refresh without stepping a frame, so the
        // background takes the new colour at once.
        Refresher.UI.Invoke();
        Assert.Equal(ac.color_sky, ac.MainCam.backgroundColor);
        Play.Frames(2);
        // Two frames later the cubemap still lacks the colour, so this change triggers no bake.
        Assert.NotEqual(ac.color_sky, ac.cubemapMng.cubemap.GetPixel(CubemapFace.PositiveX, 0, 0));
        Play.Load();
        // After the following load the old controller must be collectable, so nothing,
        // Refresher.UI included, may still reference it.
        System.WeakReference last = Controller();
        Play.Load();
        System.GC.Collect();
        Assert.False(last.IsAlive);
    }

    /// <summary>
    /// Kept out of line so that no local in the test method holds the controller strongly when
    /// GC.Collect runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static System.WeakReference Controller() => new System.WeakReference(Ambient_Controller.ins);

    [Fact]
    public void Material_colour_lands_on_the_shared_material_every_frame()
    {
        Play.Load();
        Animator_material am = Object.FindAnyObjectByType<Animator_material>();
        am.color = Grey(0.3f);
        Play.Frames(1);
        Assert.Equal(Grey(0.3f), am.materials[0].meshRenderer.sharedMaterial.GetColor("_Color"));
        // A second colour on the next frame shows that the value is pushed every frame, not only
        // once.
        am.color = Grey(0.7f);
        Play.Frames(1);
        Assert.Equal(Grey(0.7f), am.materials[0].meshRenderer.sharedMaterial.GetColor("_Color"));
    }

    [Fact]
    public void Animator_values_apply_at_end_of_frame_and_replay_after_reenable()
    {
        Play.Load();
        Animator_paramSetter setter = Object.FindAnyObjectByType<Animator_paramSetter>();
        Animator anim = setter.GetComponent<Animator>();
        setter.Set_bool("run", true);
        setter.Set_int("lap", 2);
        setter.Set_float("speed", 1.5f);
        // The setter buffers values until the frame ends, so the Animator still reads false here.
        Assert.False(anim.GetBool("run"));
        Play.Frames(1);
        Assert.True(anim.GetBool("run"));
        setter.gameObject.SetActive(false);
        // While the object is disabled the Animator is reset by hand. On re-enable the setter
        // replays its stored values, giving (true, 2, 1.5) after a frame.
        anim.SetBool("run", false);
        anim.SetInteger("lap", 0);
        anim.SetFloat("speed", 0f);
        setter.gameObject.SetActive(true);
        Play.Frames(1);
        Assert.Equal((true, 2, 1.5f), (anim.GetBool("run"), anim.GetInteger("lap"), anim.GetFloat("speed")));
    }

    [Fact]
    public void Particle_play_restarts_the_system_at_that_index_and_ignores_one_past_the_list()
    {
        Play.Load();
        Animator_particles p = Object.FindAnyObjectByType<Animator_particles>();
        p.particle_play(1);
        // Index 1 plays the second of the two systems; 2 is one past the end and is ignored, so
        // the result reads false, true.
        p.particle_play(2);
        Assert.Equal(new[] { false, true }, p.particles.Select(s => s.isPlaying));
    }

    [Fact]
    public void Sfx_plays_a_clip_from_Res_sound_by_name_and_an_unknown_name_plays_nothing()
    {
        Play.Load();
        sound.ins.Play_Sfx("button");
        Assert.Equal("button", sound.ins.sfx.oneShot.name);
        // Cleared first so that a null afterwards proves the unknown name played nothing, rather
        // than the earlier clip lingering.
        sound.ins.sfx.oneShot = null;
        sound.ins.Play_Sfx("missing");
        Assert.Null(sound.ins.sfx.oneShot);
    }

    [Fact]
    public void Channels_are_made_once_loop_and_restart_and_stopping_an_unknown_one_makes_none()
    {
        Play.Load();
        AudioSource src = sound.ins.Get_Channel("bgm");
        // Both calls reuse the one bgm source: the second swaps the clip to hum and keeps looping
        // on the bgm mixer group.
        sound.ins.Play_Channel("bgm", "ambient", true, sound.group_type.bgm);
        sound.ins.Play_Channel("bgm", "hum", true, sound.group_type.bgm);
        Assert.Same(src, sound.ins.Get_Channel("bgm"));
        Assert.True(src.isPlaying && src.loop);
        Assert.Equal("hum", src.clip.name);
        Assert.Same(sound.ins.group_bgm, src.outputAudioMixerGroup);
        // Stopping a channel that was never made must not create a channel_voice object.
        sound.ins.Stop_Channel("voice");
        Assert.DoesNotContain(Engine.objects, o => o.name == "channel_voice");
        sound.ins.Stop_Channel("bgm");
        Assert.False(src.isPlaying);
    }

    [Fact]
    public void Group_volume_maps_rate_to_decibels()
    {
        Play.Load();
        AudioMixer mixer = sound.ins.mixer;
        float db;
        // Rate 1 gives 0 dB, 0.5 gives -10 dB, 0 gives the -80 dB floor, and 2 is held at 0 dB, so
        // no rate adds gain.
        foreach ((float rate, float want) in new[] { (1f, 0f), (0.5f, -10f), (0f, -80f), (2f, 0f) })
        {
            sound.ins.Set_Group_Volume(sound.group_type.sfx, rate);
            mixer.GetFloat("volume_sfx", out db);
            Assert.Equal(want, db);
        }
    }

    [Fact]
    public void Ambient_fades_in_after_Initiate_and_the_hum_follows_the_ship()
    {
        Play.Load();
        // After 31 frames (about 0.52 s) the fade-in is near half volume; 40 more frames, 71 in
        // all, reach full volume.
        Play.Frames(31);
        Assert.InRange(sound.ins.ambient.volume, 0.4f, 0.6f);
        Play.Frames(40);
        Assert.Equal(1f, sound.ins.ambient.volume);
        Assert.True(sound.ins.ambient.isPlaying);

        AudioSource hum = sound.ins.ambient_move;
        Assert.False(hum.isPlaying);
        player.ins.ship.moving = true;
        // Thirty frames of movement bring the hum to mid-fade. After stopping it is still audible
        // at 29 frames and silent and stopped by 32, so the fade-out ends between them.
        Play.Frames(30);
        Assert.True(hum.isPlaying);
        Assert.InRange(hum.volume, 0.4f, 0.6f);
        player.ins.ship.moving = false;
        Play.Frames(29);
        Assert.True(hum.isPlaying);
        Play.Frames(3);
        Assert.Equal((0f, false), (hum.volume, hum.isPlaying));
    }

    [Fact]
    public void Enabling_a_trigger_or_calling_its_Play_Sfx_plays_its_clip()
    {
        Play.Load();
        // Loading alone already played "click", which is why the same clip after the off and on
        // toggle shows the trigger firing again.
        Assert.Equal("click", sound.ins.sfx.oneShot.name);
        Object.FindAnyObjectByType<sound_player>().Play_Sfx();
        Assert.Equal("button", sound.ins.sfx.oneShot.name);
        sound_onEnable trigger = Object.FindAnyObjectByType<sound_onEnable>();
        trigger.gameObject.SetActive(false);
        trigger.gameObject.SetActive(true);
        Assert.Equal("click", sound.ins.sfx.oneShot.name);
    }
}
