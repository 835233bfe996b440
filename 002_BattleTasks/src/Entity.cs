  /*
   * Base for scene objects that register in a shared static set on InitEntity and leave it in
   * OnDestroy. InitEntity also measures the body size that the Bounds property centres on the
   * transform. Update refreshes a cached line-of-sight flag at staggered intervals, and
   * IsVisibleToCamera combines it with distance and screen checks.
   */
  using System.Collections.Generic;
  using UnityEngine;

  public abstract class Entity : MonoBehaviour
  {
      protected Entity()
      {
      }

      public abstract bool IsAttackableBy(Unit attacker, bool aoe, bool prewarm);
      public abstract bool IsValid();
      public abstract bool HitBy(FXBase skill, Protocols.EResultMask resultType);

      public Bounds Bounds
      {
          get
          {
              // The box is centred on the pivot, not the mesh centre, using the size measured in
              // InitEntity.
              return new Bounds(transform.position, m_bodySize);
          }
      }

      private bool m_isOccupied;
      private string m_name;

      protected void InitEntity(string name)
      {
          s_entities.Add(this);

          // refresh boundsize
          var renderers = transform.GetComponentsInChildren<MeshRenderer>();
          // Starting with zero size at the pivot means the pivot always lies inside the measured
          // box.
          var b = new Bounds(transform.position, Vector3.zero);

          var rot = transform.rotation;
          // Rotation is reset so the measured size is the unrotated body; it is restored
          // afterwards.
          transform.rotation = Quaternion.identity;

          foreach (var renderer in renderers)
          {
              b.Encapsulate(renderer.bounds);
          }

          m_bodySize = new Vector3(b.size.x, b.size.y, b.size.z);
          transform.rotation = rot;
          m_name = name;
          gameObject.name = name;
      }

      protected virtual void OnDestroy()
      {
          s_entities.Remove(this);
      }

      ~Entity()
      {
      }

      Vector3 m_bodySize;
      static HashSet<Entity> s_entities = new HashSet<Entity>();

      protected virtual void Update()
      {
          CheckWhetherIsVisibleToCamera();
      }

      protected bool VeryFarFromCamera()
      {
          var distanceSqr = (transform.position - Camera.main.transform.position).sqrMagnitude;
          return distanceSqr > GlobalVar.FarVisibleDistanceSqr;
      }

      public static HashSet<Entity> AllEntities { get { return s_entities; } }

      public static void DestroyAll()
      {
          // Object.Destroy is deferred, so OnDestroy's Remove runs after this loop ends and after
          // Clear.
          foreach (var e in s_entities)
              Object.Destroy(e.gameObject);
          s_entities.Clear();
      }

      void CheckWhetherIsVisibleToCamera()
      {
          if (Time.time < m_timeToCheckVisible)
              return;
          // A random 0.4–0.6 s interval staggers the linecasts so entities do not all test in one
          // frame.
          m_timeToCheckVisible = Time.time + Random.Range(0.4f, 0.6f); ;

          // Any solid-layer hit between a point one unit along the entity's up axis and the camera
          // marks it hidden.
          m_visible = !Physics.Linecast(transform.position + transform.up*1.0f, Camera.main.transform.position, GameLayers.SolidMask);
      }

      public bool IsVisibleToCamera()
      {
          if (VeryFarFromCamera())
              return false;

          Vector3 WorldToScreenPoint = Camera.main.WorldToScreenPoint(transform.position);
          Rect ScreenRect = Camera.main.pixelRect;

          if (!ScreenRect.Contains(WorldToScreenPoint))
              return false;

          // Negative z means the point is behind the camera.
          if (WorldToScreenPoint.z < 0)
              return false;

          return m_visible;
      }

      public string Name
      {
          get { return m_name; }
      }
      float m_timeToCheckVisible;
      bool m_visible;
  }
