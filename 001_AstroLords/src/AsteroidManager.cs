/*
 * Keeps the battle's asteroids and the spline paths they follow, both keyed by id. Init builds
 * both dictionaries from a command's "splines" and "asteroids" arrays. Splines come first because
 * each Asteroid looks its trajectory up in them. Init then turns the component on, and Update
 * moves every live asteroid each frame. DestroyAsteroid removes an asteroid and remembers its id,
 * so a later AddAsteroid with that id is ignored until the next Init.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Connection.API;
using Assets.Scripts.AstroLords.Level;
using Astrolords.Datatypes;
using Battle;
using Battle.TrajectoryMath;
using UnityEngine;
using System.Linq;

public class AsteroidManager : MonoBehaviour {
    private Dictionary<int, SplineTrajectory> _splinesDictionary;
    private Dictionary<int, Asteroid> _asteroidsDictionary;
    /// <summary>
    /// Holds the same view of _asteroidsDictionary.Values as Asteroids, and is reassigned in Init
    /// whenever a new dictionary is made.
    /// </summary>
    private IEnumerable<Asteroid> _asteroids;
    private List<int> _destroyedAsteroidIds;

    public IEnumerable<SplineTrajectory> Splines { get { return _splinesDictionary.Values; } }
    public IEnumerable<Asteroid> Asteroids { get { return _asteroidsDictionary.Values; }}

    public void Init(CommandData data)
    {
        // Needs Awake to have created the list. Clearing it lets ids destroyed in an earlier
        // battle be added again.
        _destroyedAsteroidIds.Clear();

        _splinesDictionary = new Dictionary<int, SplineTrajectory>();
        _asteroidsDictionary = new Dictionary<int, Asteroid>();
        _asteroids = _asteroidsDictionary.Values;

        AddSplines(data.GetArray("splines"), 0L);
        AddAsteroids(data.GetArray("asteroids"), 0L);
        enabled = true;
    }

    private void Awake()
    {
        _destroyedAsteroidIds = new List<int>();
        // Stays off until Init, because Update would otherwise enumerate _asteroids while it is
        // still null.
        enabled = false;
    }

	void Update ()
    {
        foreach (var asteroid in _asteroids)
        {
            asteroid.Update();
            if (AppGlobalVariables.DebugDrawGeometryInBattle)
            {
                Vector2 pos = asteroid.Position;
                DebugPanel.DrawCircle(pos, asteroid.Size, Color.yellow, 0f);
            }
        }
	}
     
    private void AddAsteroids(System.Collections.ArrayList asteroids, long creationServerTime)
    {
        if (asteroids == null)
        {
            Debug.LogError("Asteroids parameter is null");
            return;
        }

        foreach (CommandData data in asteroids)
        {
           AddAsteroid(data, creationServerTime);
        }
    }
    
    private void AddSplines(System.Collections.ArrayList splines, long creationServerTime)
    {
        if (splines == null)
        {
            Debug.LogError("AddSplines parameter is null");
            return;
        }

        foreach (CommandData splData in splines)
        {
            SplineTrajectory spline = new SplineTrajectory(splData, creationServerTime);
            // Dictionary.Add throws on a repeated spline id.
            _splinesDictionary.Add(spline.Id, spline);
        }
    }

    public void AddAsteroid(CommandData data, long creationServerTime)
    {
        var asteroidId = data.GetInt("id");
        // An id that was already destroyed is not recreated, for example when a destroy arrived
        // before its add.
        if (_destroyedAsteroidIds.Contains(asteroidId))
            return;

        Asteroid asteroid = new Asteroid(data, _splinesDictionary, transform, creationServerTime);
        _asteroidsDictionary.Add(asteroid.Id, asteroid);
    }
    
    public void DestroyAsteroid(int asteroidId)
    {
        // The id is recorded even when no such asteroid exists yet, so a later AddAsteroid for it
        // is dropped.
        if(!_destroyedAsteroidIds.Contains(asteroidId)) 
            _destroyedAsteroidIds.Add(asteroidId);

        var asteroid = GetAsteroid(asteroidId);
        if (asteroid == null)
            return;

        asteroid.Explode();
        _asteroidsDictionary.Remove(asteroid.Id);
    }

    /// <summary>
    /// Returns every asteroid's pool item and empties the dictionary; splines and destroyed ids
    /// stay until the next Init.
    /// </summary>
    public void Destroy()
    {
        foreach (var asteroid in _asteroidsDictionary.Values)
        {
            if(asteroid != null)
                asteroid.Destroy();
        }
        _asteroidsDictionary.Clear();
    }

    public Asteroid GetAsteroid(int asteroidId){
        if(!_asteroidsDictionary.ContainsKey(asteroidId))
            return null;

        var asteroid = _asteroidsDictionary[asteroidId];
        return asteroid;
    }

    public void ShowAsteroids(bool show)
    {
        throw new System.NotImplementedException("this method is not implemented yet");
    }
}
