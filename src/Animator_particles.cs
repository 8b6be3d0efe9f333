/*
 * Restarts one ParticleSystem from the list, chosen by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class Animator_particles : MonoBehaviour {

    public List<ParticleSystem> particles = new List<ParticleSystem>();

    public void particle_play(int no){

        // An index past the end of the list, or an empty slot, is ignored and nothing plays.
        if(no >= particles.Count){
            return;
        }

        if(particles[no] == null){
            return;
        }

        // Stop before Play makes a system that is already playing start again from the beginning.
        particles[no].Stop();
        particles[no].Play();
    }
}
