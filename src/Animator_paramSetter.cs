/*
 * Sets Animator parameters one frame late and remembers the latest value for each name. Each Set_
 * call starts a coroutine that applies the value at the end of the frame and stores it in the
 * dictionary for its type. When the component is enabled again, Enabler replays every stored value
 * at the end of that frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Animator_paramSetter : MonoBehaviour {

    private Animator _myAnim;

    /// <summary>
    /// One dictionary per parameter type, keyed by parameter name. Setting an existing name
    /// replaces its value, so each name holds only the latest value.
    /// </summary>
    private Dictionary<string, bool> dic_bool = new Dictionary<string, bool>();
    private Dictionary<string, int> dic_int = new Dictionary<string, int>();
    private Dictionary<string, float> dic_float = new Dictionary<string, float>();

    private Animator myAnim{
        get{
            if(_myAnim == null){
                _myAnim = GetComponent<Animator>();
            }

            return _myAnim;
        }
    }

    /// <summary>
    /// Enabler pushes the stored values to the Animator again each time the component is enabled.
    /// </summary>
    private void OnEnable() {
        StartCoroutine(Enabler());    
    }

    private IEnumerator Enabler(){
        yield return new WaitForEndOfFrame();

        // Values go out in this order: bools, then floats, then ints. A name stored in more than
        // one dictionary is set once for each type.
        if(dic_bool.Count > 0){
            foreach(KeyValuePair<string, bool> pair in dic_bool){
                myAnim.SetBool(pair.Key, pair.Value);
            }
        }

        if(dic_float.Count > 0){
            foreach(KeyValuePair<string, float> pair in dic_float){
                myAnim.SetFloat(pair.Key, pair.Value);
            }
        }

        if(dic_int.Count > 0){
            foreach(KeyValuePair<string, int> pair in dic_int){
                myAnim.SetInteger(pair.Key, pair.Value);
            }
        }
    }

    /// <summary>
    /// The value is stored right away but reaches the Animator only at the end of the frame. If
    /// this is called twice in one frame, the call made last wins.
    /// </summary>
    public void Set_bool(string key, bool b){
        StartCoroutine(Anim_Set_bool(key, b));
        
        if(dic_bool.ContainsKey(key)){
            dic_bool[key] = b;
        }else{
            dic_bool.Add(key, b);
        }
    }

    private IEnumerator Anim_Set_bool(string key, bool b){
        yield return new WaitForEndOfFrame();
        myAnim.SetBool(key, b);
    }

    public void Set_int(string key, int i){
        StartCoroutine(Anim_Set_int(key, i));

        if(dic_int.ContainsKey(key)){
            dic_int[key] = i;
        }else{
            dic_int.Add(key, i);
        }

    }

    private IEnumerator Anim_Set_int(string key, int i){
        yield return new WaitForEndOfFrame();
        myAnim.SetInteger(key, i);
    }

    public void Set_float(string key, float f){
        StartCoroutine(Anim_Set_float(key, f));

        if(dic_float.ContainsKey(key)){
            dic_float[key] = f;
        }else{
            dic_float.Add(key, f);
        }

    }

    private IEnumerator Anim_Set_float(string key, float f){
        yield return new WaitForEndOfFrame();
        myAnim.SetFloat(key, f);
    }
}
