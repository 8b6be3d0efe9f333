/*
 * Central audio manager, reached through the static sound.ins. On Awake it loads every AudioClip
 * under Resources/Res/sound into a name lookup and maps each group_type to a mixer group. When
 * Refresher.Initiate fires, it fades in the ambient source and stops all channels. Every frame it
 * fades the movement loop in or out depending on player.ins.ship.moving. Callers can play one-shot
 * sfx, or named channels that are AudioSources created on first request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

//Call Get_Clip to get the clip in Resources directory which have the same name of parameter.
public class sound : MonoBehaviour {

    public static sound ins;

    private List<AudioClip> list;
    private Dictionary<string, AudioClip> dic;

    public AudioSource ambient;
    public AudioSource ambient_move;
    public AudioSource sfx;


    public enum group_type
    {
        ambient = 0,
        bgm = 1,
        sfx = 2
    }

    public AudioMixer mixer;
    public AudioMixerGroup group_ambient;
    public AudioMixerGroup group_bgm;
    public AudioMixerGroup group_sfx;

    
    /// <summary>
    /// Volumes are in decibels for the mixer. Any result at or below VOLUME_MIN is pushed down to
    /// VOLUME_ZERO, which treats it as silence.
    /// </summary>
    public const float VOLUME_MIN = -20f;
    public const float VOLUME_ZERO = -80f;

    private Dictionary<string, AudioSource> channels = new Dictionary<string, AudioSource>();
    public Dictionary<group_type, AudioMixerGroup> dic_group = new Dictionary<group_type, AudioMixerGroup>();

    /// <summary>
    /// A second instance removes only this component, then returns before loading clips or
    /// subscribing.
    /// </summary>
    private void Awake() {
        Awake_ins();
        if (ins != this) {
            return;
        }
        Awake_dic();
        Awake_Group();

        Refresher.Initiate.AddListener(Refresh_Init);
    }

    private void OnDestroy() {
        Refresher.Initiate.RemoveListener(Refresh_Init);
    }

    private void Update() {
        Update_Ambient_move();
    }

    private void Awake_ins() {
        if (ins == null) {
            ins = this;
        } else {
            Destroy(this);
        }
    }

    public AudioClip Get_Clip(string name) {
        if(!dic.ContainsKey(name)) {
            MyDebug.Log("No clip named : " + name);
            return null;
        }

        return dic[name];
    }

    private void Awake_dic() {
        Object[] objs = Resources.LoadAll("Res/sound", typeof(AudioClip));
        list = new List<AudioClip>();
        dic = new Dictionary<string, AudioClip>();

        // When two clips share a name, the first one loaded is kept in dic; list keeps both.
        foreach (AudioClip clip in objs) {
            list.Add(clip);
            if (!dic.ContainsKey(clip.name)) {
                dic.Add(clip.name, clip);
            }
        }
    }

    private void Refresh_Init() {
        StartCoroutine(IE_Play_Ambient());
        Stop_Channel_All();
    }

    private IEnumerator IE_Play_Ambient(){
       ambient.volume = 0f;

       ambient.Play();

       // The volume rises by Time.deltaTime each frame, so it goes from 0 to 1 in about one
       // second.
       while(ambient.volume < 1f){
        yield return null;
        ambient.volume += Time.deltaTime;

        if(ambient.volume > 1f){
         ambient.volume = 1f;   
        }
       }
    }

    /// <summary>
    /// The movement loop fades up or down at one unit per second. It starts playing if needed while
    /// fading, and stops only once the volume reaches 0 while the ship is not moving.
    /// </summary>
    private void Update_Ambient_move(){
        if(player.ins.ship.moving){
            if(ambient_move.volume < 1f){
                if(!ambient_move.isPlaying){
                    ambient_move.Play();
                }
                ambient_move.volume += Time.deltaTime;

                if(ambient_move.volume > 1f){
                    ambient_move.volume = 1f;
                }
            }else{
                if(!ambient_move.isPlaying){
                    ambient_move.Play();
                }
            }
        }else{
            if(ambient_move.volume > 0f){

                if(!ambient_move.isPlaying){
                    ambient_move.Play();
                }

                ambient_move.volume -= Time.deltaTime;

                if(ambient_move.volume < 0f){
                    ambient_move.volume = 0f;
                }
            }else{
                if(ambient_move.isPlaying){
                    ambient_move.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Channels are created on first request as child objects named "channel_" plus the key, and
    /// are then reused.
    /// </summary>
    public AudioSource Get_Channel(string chan){
        if(!channels.ContainsKey(chan)){
            GameObject obj = new GameObject("channel_" + chan);
            obj.AddComponent(typeof(AudioSource));

            obj.transform.SetParent(transform);

            channels.Add(chan, obj.GetComponent<AudioSource>());
        }

        return channels[chan];
    }

    /// <summary>
    /// An unknown clip_name logs a message and leaves the channel with a null clip; the source is
    /// still stopped first.
    /// </summary>
    public void Play_Channel(string chan, string clip_name, bool loop, group_type group){
        AudioSource src = Get_Channel(chan);
        AudioClip clip = Get_Clip(clip_name);
        src.outputAudioMixerGroup = dic_group[group];
        src.loop = loop;
        src.Stop();
        src.clip = clip;
        src.Play();
    }

    public void Play_Channel(string chan, AudioClip clip, bool loop, group_type group){
        AudioSource src = Get_Channel(chan);
        src.outputAudioMixerGroup = dic_group[group];
        src.loop = loop;
        src.Stop();
        src.clip = clip;
        src.Play();
    }

    public void Stop_Channel(string chan){
        // Returning here means stopping an unknown channel does not create one through
        // Get_Channel.
        if(!channels.ContainsKey(chan)){
            return;
        }

        AudioSource src = Get_Channel(chan);

        if(src.isPlaying){
            src.Stop();
        }
    }

    public void Stop_Channel_All(){
        foreach(KeyValuePair<string, AudioSource> par in channels){
            par.Value.Stop();
        }
    }

    /// <summary>
    /// Unknown names are ignored and play nothing.
    /// </summary>
    public void Play_Sfx(string code){
        if(!dic.ContainsKey(code)){
            return;
        }

        sfx.PlayOneShot(dic[code]);
    }

    public void Play_Sfx(AudioClip clip){
        sfx.PlayOneShot(clip);
    }

    private void Awake_Group(){
        dic_group.Add(group_type.ambient, group_ambient);
        dic_group.Add(group_type.bgm, group_bgm);
        dic_group.Add(group_type.sfx, group_sfx);
    }

    /// <summary>
    /// Maps a 0 to 1 rate onto -20 to 0 dB. For example, rate 0.5 gives (0.5-1)*20 = -10. Rate 0
    /// gives -20, which becomes -80, and rate 1.5 gives +10, which is clamped to 0.
    /// </summary>
    public void Set_Group_Volume(group_type group, float rate){
        float vol = (rate - 1) * 20;
        if(vol > 0){
            vol = 0;
        }else if(vol <= VOLUME_MIN){
            vol = VOLUME_ZERO;
        }

        // Sets the mixer's exposed parameter named from the enum, such as "volume_sfx".
        mixer.SetFloat(string.Format("volume_{0}", group.ToString()), vol);
    }
}
