using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prefabs and world objects shared by MainGame and MainGameLocal.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// The bonus tags in the order of the Bonus enums (0 pan, 1 carrot, 2..7 the obstacles).
    /// </summary>
    public static readonly string[] BonusTags = { "Pan", "Carrot", "Pillow", "SneezingPowder", "Soap", "Turret", "Portal", "Parasprite" };

    /// <summary>
    /// The characters in the order of CakePartyManager.CharacterList.
    /// </summary>
    public static readonly string[] CharacterNames = { "Pinkie", "Twilight", "Fluttershy", "Applejack", "Rarity", "Rainbow" };

    /// <summary>
    /// A visible object: Make plus a MeshRenderer.
    /// </summary>
    public static GameObject MakeMesh(string name, Transform parent = null, string tag = null, params Type[] components)
    {
        GameObject go = Make(name, parent, tag, components);
        go.AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>
    /// Adds a sphere collider of that radius, a trigger or solid.
    /// </summary>
    public static SphereCollider AddSphere(GameObject go, float radius, bool trigger)
    {
        SphereCollider collider = go.AddComponent<SphereCollider>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        return collider;
    }

    /// <summary>
    /// Adds a kinematic Rigidbody.
    /// </summary>
    public static Rigidbody AddKinematic(GameObject go)
    {
        Rigidbody rig = go.AddComponent<Rigidbody>();
        rig.isKinematic = true;
        return rig;
    }

    /// <summary>
    /// Adds count children with a ParticleSystem each.
    /// </summary>
    static void AddParticles(Transform parent, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Make("Particles" + i, parent, null, typeof(ParticleSystem));
        }
    }

    /// <summary>
    /// Turns a built object into a prefab asset and returns it.
    /// </summary>
    public static GameObject Asset(GameObject go)
    {
        Engine.MakeAsset(go);
        return go;
    }

    /// <summary>
    /// A flying item prefab (ItemBehaviour): trigger, kinematic Rigidbody, spinning child 0 with a MeshRenderer,
    /// a particle child and its hit Sound.
    /// </summary>
    public static GameObject MakeItem(string name, string tag)
    {
        GameObject item = Make(name, null, tag, typeof(ItemBehaviour));
        AddSphere(item, 0.5f, true);
        AddKinematic(item);
        MakeMesh("Model", item.transform);
        AddParticles(item.transform, 1);
        Set(item.GetComponent<ItemBehaviour>(), "Sound", MakeSound("Sound", item.transform));
        return Asset(item);
    }

    /// <summary>
    /// The cupcake prefab: tag "Cupcake".
    /// </summary>
    public static GameObject MakeCupcake()
    {
        return MakeItem("Cupcake", "Cupcake");
    }

    /// <summary>
    /// The thrown bonus items, for the players' Bonuses list: [0] the flying pan (untagged: a "Pan" tag
    /// would make the hit player look for an ObtainableBonus), [1] the flying carrot (tag "Carrot").
    /// </summary>
    public static List<GameObject> MakeThrownItems()
    {
        return new List<GameObject> { MakeItem("FlyingPan", null), MakeItem("FlyingCarrot", "Carrot") };
    }

    /// <summary>
    /// A pickable bonus (ObtainableBonus): tag, trigger, MeshRenderer on itself; a spawner's bonus also has AdditionalBonus.
    /// </summary>
    static GameObject MakeBonus(string name, int bonus, bool spawned)
    {
        GameObject go = MakeMesh(name, null, BonusTags[bonus], typeof(ObtainableBonus));
        if (spawned)
        {
            go.AddComponent<AdditionalBonus>();
        }
        AddSphere(go, 1f, true);
        return go;
    }

    /// <summary>
    /// The eight scene bonuses, one of each tag in BonusTags order, named "Bonus0".."Bonus7", at first + i * step.
    /// </summary>
    public static List<ObtainableBonus> MakeSceneBonuses(Vector3 first, Vector3 step)
    {
        List<ObtainableBonus> bonuses = new List<ObtainableBonus>();
        for (int i = 0; i < BonusTags.Length; i++)
        {
            GameObject go = MakeBonus("Bonus" + i, i, false);
            go.transform.position = first + step * i;
            bonuses.Add(go.GetComponent<ObtainableBonus>());
        }
        return bonuses;
    }

    /// <summary>
    /// A BonusSpawner named "Spawner" + index at position, drawing from the eight spawner bonus prefabs
    /// (pass the same list to several spawners; build it once with MakeSpawnerBonuses).
    /// </summary>
    public static BonusSpawner MakeBonusSpawner(int index, Vector3 position, bool isLocal, List<GameObject> bonuses, float timeToWait = 5f)
    {
        BonusSpawner spawner = Make("Spawner" + index, null, null, typeof(BonusSpawner)).GetComponent<BonusSpawner>();
        spawner.transform.position = position;
        Set(spawner, "isLocal", isLocal);
        Set(spawner, "Bonuses", bonuses);
        Set(spawner, "TimeToWait", timeToWait);
        return spawner;
    }

    /// <summary>
    /// The spawner bonus prefabs, one of each tag in BonusTags order (ObtainableBonus + AdditionalBonus).
    /// </summary>
    public static List<GameObject> MakeSpawnerBonuses()
    {
        List<GameObject> bonuses = new List<GameObject>();
        for (int i = 0; i < BonusTags.Length; i++)
        {
            bonuses.Add(Asset(MakeBonus("Spawned" + BonusTags[i], i, true)));
        }
        return bonuses;
    }

    /// <summary>
    /// The "ObstacleManager" object with its six obstacle prefabs at ids 2..7 (0 and 1 empty), tagged "Obstacle" for
    /// the resets to remove; turret and portal throw the given cupcake prefab.
    /// </summary>
    public static ObstacleManager MakeObstacleManager(GameObject cupcake)
    {
        ObstacleManager manager = Make("ObstacleManager", null, null, typeof(ObstacleManager)).GetComponent<ObstacleManager>();
        Set(manager, "Obstacles", null, null, MakePillow(), MakeSneezeCloud(), MakeSoapRoad(), MakeTurret(cupcake),
            MakePortal(cupcake), MakeParaspriteCloud());
        return manager;
    }

    /// <summary>
    /// The pillow: a solid collider [0] that stops cupcakes (each counted once) around a small trigger [1] that only
    /// players and walls reach, child 0 with a MeshRenderer, particles, Deflate and BlowUp sounds.
    /// </summary>
    static GameObject MakePillow()
    {
        GameObject go = Make("Pillow", null, "Obstacle", typeof(PillowBehaviour));
        AddSphere(go, 2f, false);
        AddSphere(go, 0.4f, true);
        MakeMesh("Model", go.transform);
        AddParticles(go.transform, 1);
        Set(go.GetComponent<PillowBehaviour>(), "Deflate", MakeSound("Deflate", go.transform));
        Set(go.GetComponent<PillowBehaviour>(), "BlowUp", MakeSound("BlowUp", go.transform));
        return Asset(go);
    }

    /// <summary>
    /// The sneeze cloud: a trigger and child 0 with a MeshRenderer.
    /// </summary>
    static GameObject MakeSneezeCloud()
    {
        GameObject go = Make("SneezeCloud", null, "Obstacle", typeof(SneezeCloudBehaviour));
        AddSphere(go, 4f, true);
        MakeMesh("Cloud", go.transform);
        return Asset(go);
    }

    /// <summary>
    /// The soap road with its SoapPuddle prefab (a MeshRenderer).
    /// </summary>
    static GameObject MakeSoapRoad()
    {
        GameObject go = Make("SoapRoad", null, "Obstacle", typeof(SoapRoadBehaviour));
        Set(go.GetComponent<SoapRoadBehaviour>(), "SoapPuddle", Asset(MakeMesh("SoapPuddle")));
        return Asset(go);
    }

    /// <summary>
    /// The turret: a trigger, a base and the Cannon (two MeshRenderers), four particle systems, Throw, Hit and
    /// Destruct sounds, and the cupcake it shoots.
    /// </summary>
    static GameObject MakeTurret(GameObject cupcake)
    {
        GameObject go = Make("Turret", null, "Obstacle", typeof(Turret));
        AddSphere(go, 1.5f, true);
        MakeMesh("Base", go.transform);
        Turret turret = go.GetComponent<Turret>();
        Set(turret, "Cannon", MakeMesh("Cannon", go.transform).transform);
        AddParticles(go.transform, 4);
        Set(turret, "Throw", MakeSound("Throw", go.transform));
        Set(turret, "Hit", MakeSound("Hit", go.transform));
        Set(turret, "Destruct", MakeSound("Destruct", go.transform));
        Set(turret, "Cupcake", cupcake);
        return Asset(go);
    }

    /// <summary>
    /// The portal: a trigger, a SpriteRenderer, particles, Broken and Teleport sounds and the cupcake it re-throws.
    /// </summary>
    static GameObject MakePortal(GameObject cupcake)
    {
        GameObject go = Make("Portal", null, "Obstacle", typeof(Portal), typeof(SpriteRenderer));
        AddSphere(go, 1.5f, true);
        AddParticles(go.transform, 1);
        Portal portal = go.GetComponent<Portal>();
        Set(portal, "Broken", MakeSound("Broken", go.transform));
        Set(portal, "Teleport", MakeSound("Teleport", go.transform));
        Set(portal, "Cupcake", cupcake);
        return Asset(go);
    }

    /// <summary>
    /// The parasprite cloud: a trigger, child 0 with a MeshRenderer and the SwallowCupcakes particles, a Devour sound.
    /// </summary>
    static GameObject MakeParaspriteCloud()
    {
        GameObject go = Make("ParaspriteCloud", null, "Obstacle", typeof(ParaspriteCloud));
        AddSphere(go, 3f, true);
        GameObject swarm = MakeMesh("Swarm", go.transform, null, typeof(ParticleSystem));
        Set(go.GetComponent<ParaspriteCloud>(), "SwallowCupcakes", swarm.GetComponent<ParticleSystem>());
        Set(go.GetComponent<ParaspriteCloud>(), "Devour", MakeSound("Devour", go.transform));
        return Asset(go);
    }

    /// <summary>
    /// A character model under parent (null for a root): name (MeshRenderer) / child 0 "Body" (MeshRenderer) with
    /// child 0 "Head" (where the hat sits) and "Sneeze" (AudioSource).
    /// </summary>
    public static GameObject MakeModel(string name, Transform parent)
    {
        GameObject model = MakeMesh(name, parent);
        GameObject body = MakeMesh("Body", model.transform);
        Make("Head", body.transform);
        MakeSound("Sneeze", body.transform);
        return model;
    }

    /// <summary>
    /// The six model prefabs in CharacterList order, named prefix + character ("Chibi" or "Puffed").
    /// </summary>
    public static List<GameObject> MakeModels(string prefix)
    {
        List<GameObject> models = new List<GameObject>();
        foreach (string character in CharacterNames)
        {
            models.Add(Asset(MakeModel(prefix + character, null)));
        }
        return models;
    }

    /// <summary>
    /// The Applejack hat prefab (HatOfApplejack online, HatOfApplejackLocal local): a Rigidbody that stops within a few units
    /// and stays at its height once knocked off, RigCollider (a capsule, trigger while worn), a pickup trigger sphere,
    /// Picked, Hit and KnockDown sounds.
    /// </summary>
    public static GameObject MakeHat(bool local)
    {
        GameObject go = MakeMesh("ApplejackHat", null, null, local ? typeof(HatOfApplejackLocal) : typeof(HatOfApplejack));
        Rigidbody rig = AddKinematic(go);
        rig.drag = 20;
        rig.constraints = RigidbodyConstraints.FreezePositionY;
        CapsuleCollider rigCollider = go.AddComponent<CapsuleCollider>();
        rigCollider.radius = 0.5f;
        rigCollider.isTrigger = true;
        AddSphere(go, 1f, true);
        MonoBehaviour hat = local ? go.GetComponent<HatOfApplejackLocal>() : go.GetComponent<HatOfApplejack>();
        Set(hat, "RigCollider", rigCollider);
        Set(hat, "Picked", MakeSound("Picked", go.transform));
        Set(hat, "Hit", MakeSound("Hit", go.transform));
        Set(hat, "KnockDown", MakeSound("KnockDown", go.transform));
        return Asset(go);
    }

    /// <summary>
    /// The chocolate vignette prefab: an Image with ChocolateVignette.
    /// </summary>
    public static GameObject MakeVignette()
    {
        return Asset(Make("ChocolateVignette", null, null, typeof(Image), typeof(ChocolateVignette)));
    }

    /// <summary>
    /// The level: "Ground" (layer Environment), a "Wall" (solid, Environment) at (0,0,30), "SpawnPoints" with six
    /// children at x = -15..15 step 6 (z 0), and the "Void" trigger at (0,0,-40) whose SafePoint is (0,0,-20).
    /// </summary>
    public static void MakeWorld()
    {
        MakeMesh("Ground").layer = 8;
        GameObject wall = MakeMesh("Wall");
        wall.layer = 8;
        wall.transform.position = new Vector3(0, 0, 30);
        AddSphere(wall, 3f, false);

        Transform spawnPoints = Make("SpawnPoints").transform;
        for (int i = 0; i < 6; i++)
        {
            Make("SpawnPoint" + i, spawnPoints).transform.position = new Vector3(-15 + 6 * i, 0, 0);
        }

        GameObject fall = Make("Void", null, null, typeof(FallingInVoidHandler));
        fall.transform.position = new Vector3(0, 0, -40);
        AddSphere(fall, 10f, true);
        Transform safePoint = Make("SafePoint").transform;
        safePoint.position = new Vector3(0, 0, -20);
        Set(fall.GetComponent<FallingInVoidHandler>(), "SafePoint", safePoint);
    }
}
