/*
 * Makes an object drift around its starting local position: each frame X and Y get Perlin noise
 * offsets of about ±1 driven by time, while Z stays put, and a random per-instance seed keeps
 * copies out of step.
 */
using System;
using UnityEngine;

public class WeaponFloat : MonoBehaviour
{
  private Vector3 m_initialPosition;
  private float m_seed;

  private void Start()
  {
    this.m_seed = UnityEngine.Random.Range(0.0f, 1f);
    this.m_initialPosition = this.transform.localPosition;
    this.UpdateRand();
  }

  private void Update()
  {
    this.UpdateRand();
  }

  private void UpdateRand()
  {
    this.transform.localPosition = this.m_initialPosition + new Vector3((Mathf.PerlinNoise(Time.time, this.m_seed) - 0.5f) * 2f, (Mathf.PerlinNoise(this.m_seed, Time.time) - 0.5f) * 2f, 0.0f);
  }
}
