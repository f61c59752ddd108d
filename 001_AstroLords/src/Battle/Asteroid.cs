/*
 * Represents one server asteroid. Its fields come from its command data, and its motion comes from
 * a Trajectory built from the "trajectory" entry and the shared splines. Its look comes from a
 * pooled GameObject. The owner calls Update each frame to place and spin it, and calls Explode or
 * Destroy to hand the pooled object back.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Connection.API;
using Assets.Scripts.AstroLords.Resource;
using Assets.Scripts.AstroLords.Sound;
using Astrolords.Datatypes;
using Battle.TrajectoryMath;
using DataBase;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class Asteroid
    {
        private const int ROTATION = 20;
        [CommandDeserializable("id")]
        public readonly int Id;
        [CommandDeserializable("asteroidType")]
        public readonly AsteroidType Type = AsteroidType.DIAMOND;
        [CommandDeserializable("asteroidSize")]
        public readonly int Size;
        private readonly Trajectory _trajectory;
        private readonly PoolItem _poolItem;
        private readonly UnityEngine.Vector3 _rotationVector;

        public Asteroid(CommandData data, IDictionary<int, SplineTrajectory> splines, Transform group, long creationServerTime)
        {
            // Integer Random.Range excludes its maximum, so each axis gets a value from -20 to 19.
            // Update scales this by deltaTime, which makes it degrees per second.
            _rotationVector = new Vector3(UnityEngine.Random.Range(-ROTATION, ROTATION), UnityEngine.Random.Range(-ROTATION, ROTATION), UnityEngine.Random.Range(-ROTATION, ROTATION));
            // Must run before the pool lookup below, which uses Type and Size.
            CommandDeserializer.Deserialize(this, data);

            _trajectory = Trajectory.CreateTrajectory(data.GetCommandData("trajectory"), creationServerTime, splines);

            EntityType prizeType = EntityType.None;
            if(data.ContainsKey("prizeType"))
                prizeType = (EntityType)data.GetInt("prizeType");

            _poolItem = BattleResourceContainer.Instance.GetRandomAsteroidGameObject(this.Type, this.Size, prizeType);
            _poolItem.transform.parent = group;
            // Scale is reset to one first so the multiply gives exactly 2*Size instead of
            // compounding an earlier scale; for example, Size 3 gives a scale of 6 on each axis.
            _poolItem.transform.localScale = Vector3.one;
            _poolItem.transform.localScale *= 2 * Size;
        }
                
        public UnityEngine.Vector3 Position
        {
            get { return _poolItem.transform.position; }
        }
        
        public void Update()
        {
            // Position is taken from the trajectory each frame rather than built up from
            // frame-to-frame steps.
            _poolItem.transform.position = (Vector3)_trajectory.GetAtServerTime();
            _poolItem.transform.Rotate(_rotationVector*UnityEngine.Time.deltaTime);
        }

        public override string ToString()
        {
            return string.Format("Asteroid: id {0}, type {1}, size {2}", Id, Type, Size);
        }
        
        public void Explode()
        {
            Destroy();

            // SURPRISE asteroids vanish without an explosion. Other types get one placed at their
            // last position.
            if (Type == AsteroidType.SURPRISE) return;
            PoolItem explosion = BattleResourceContainer.Instance.GetExplosionGameObject(EntityType.None);
            if (explosion != null)
                explosion.transform.position = Position;
        }

        public void Destroy()
        {
            Pool.Instance.Push(_poolItem);
        }
    }
}
