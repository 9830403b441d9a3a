/*
 * xUnit tests that build flocks and attraction points in the stub scene, set their private fields
 * by reflection, then check spawning, stepping and kills, fixed force values and gizmo output.
 * Make creates and places a component. Point and Flock configure one, and Flock also sends Start.
 * Bird registers a hand-placed boid with a flock, bypassing spawning. The scene is never cleared
 * between tests, so assertions filter by parent or test membership rather than totals.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Boids;
using UnityEngine;
using Xunit;

// One class, so the tests run one at a time in the stand-in's shared scene.
public class FlockTests
{
	static FieldInfo Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

	static T Make<T>(Vector3 at, params (string name, object value)[] fields) where T : Component, new()
	{
		var c = new GameObject().AddComponent<T>();
		c.transform.position = at;
		foreach (var f in fields) Field(c, f.name).SetValue(c, f.value);
		return c;
	}

	static AttractionPoint Point(Vector3 at, float area, float force, AttractionPoint.FieldType type, float kill = -1) =>
		Make<AttractionPoint>(at, ("affectArea", area), ("attractionForce", force), ("type", type), ("killDistance", kill));

	static FlockController Flock(Vector3 at, int count, params AttractionPoint[] points)
	{
		// Deactivated so the template's Boid drops out of FindObjectsOfType and only spawned
		// copies are found.
		var prefab = Make<Boid>(Vector3.zero).gameObject;
		prefab.SetActive(false);
		var flock = Make<FlockController>(at, ("boidsCount", count), ("spawnArea", new Vector3(2, 1, 3)),
			("boidPrefabs", new List<GameObject> { prefab }), ("attractionPoints", points.ToList()), ("boidSize", 1f),
			("boidsNeighbourRepulsionCoef", 3f), ("boidsAttractionToCenterCoef", 2f), ("speedDamping", 0.5f),
			("habitatArea", new Vector3(10, 1, 10)), ("habitatAttractionPower", 1f));
		// Sent only after every field is set, since the stub never calls Start itself.
		flock.gameObject.SendMessage("Start");
		return flock;
	}

	static Boid Bird(FlockController flock, Vector3 at)
	{
		var b = Make<Boid>(at);
		b.Controller = flock;
		flock.CreatureAdded(b);
		return b;
	}

	[Fact]
	public void StartSpawnsTheFlockAndFindsThePoints()
	{
		var point = Point(new Vector3(5, 0, 0), 1, 1, AttractionPoint.FieldType.Constant);
		var flock = Flock(new Vector3(100, 0, 0), 5);

		var boids = Object.FindObjectsOfType<Boid>().Where(b => b.transform.parent == flock.transform).ToList();
		Assert.Equal(5, boids.Count);
		Assert.All(boids, b => Assert.Same(flock, b.Controller));
		// With spawnArea (2, 1, 3), an offset within ±area on each axis gives a squared length of
		// at most 4 + 1 + 9 = 14.
		Assert.All(boids, b => Assert.InRange(b.LocalPosition.sqrMagnitude, 0, 14));
		// Flock was handed an empty attractionPoints list, so this point can only have been added
		// during Start.
		Assert.Contains(point, (List<AttractionPoint>)Field(flock, "attractionPoints").GetValue(flock));
	}

	[Fact]
	public void UpdateSteersTheFlockAndKillsWithinKillDistance()
	{
		var killer = Point(new Vector3(0, 0, 0), 5, 1, AttractionPoint.FieldType.Constant, kill: 1);
		var harmless = Point(new Vector3(20, 0, 0), 5, 1, AttractionPoint.FieldType.Constant);
		var flock = Flock(Vector3.zero, 0, killer, harmless);
		var far = Bird(flock, new Vector3(20.1f, 0, 0));
		var near = Bird(flock, new Vector3(0.5f, 0, 0));
		var removed = Bird(flock, new Vector3(-30, 0, 0));
		// The boid is unregistered but left in the scene, so Update must not move it (checked at
		// -30 below).
		flock.CreatureDestroyed(removed);

		flock.gameObject.SendMessage("Update");

		// far sits 0.1 past the harmless point, inside its area of 5, so one step must pull it
		// back toward x = 20.
		Assert.True(far.Position.x < 20.1f);
		Assert.Equal(-30, removed.Position.x);
		// near is 0.5 from the killer, inside its kill distance of 1, so it must be destroyed and
		// unregistered after one step.
		Assert.DoesNotContain(near, Object.FindObjectsOfType<Boid>());
		Assert.Equal(new IFlockCreature[] { far }, (List<IFlockCreature>)Field(flock, "creatures").GetValue(flock));
	}

	[Fact]
	public void ForcesFollowTheLayout()
	{
		var linear = Point(new Vector3(2, 0, 0), 8, 10, AttractionPoint.FieldType.Linear);
		var constant = Point(new Vector3(0, 0, -3), 4, 5, AttractionPoint.FieldType.Constant);
		var flock = Flock(new Vector3(0, 0, 10), 0, linear, constant);
		var a = Bird(flock, Vector3.zero);
		Bird(flock, new Vector3(0.5f, 0, 0));
		var far = Bird(flock, new Vector3(4, 0, 0));

		// Expected values come from this layout: other boids at x 0.5 and 4, coefficients 2 and 3,
		// boidSize 1.
		Assert.Equal(new Vector3(4.5f, 0, 0), flock.CenterOfMassAttractionForBoid(a));
		Assert.Equal(new Vector3(-12, 0, 0), flock.GetBoidNeighbourRepulsionForce(a));
		Assert.Equal(new Vector3(7.5f, 0, -4), flock.GetPointsAttractionForce(a, out bool killed, out _));
		Assert.False(killed);

		flock.CreatureDestroyed(far);
		Assert.Equal(Vector3.zero, flock.CenterOfMassAttractionForBoid(Bird(flock, new Vector3(0, 5, 0))));
	}

	[Fact]
	public void GizmosDrawTheHabitatAndTheAffectArea()
	{
		var output = new StringWriter();
		// The stub's Gizmos print to Console, so redirecting it captures what is drawn.
		System.Console.SetOut(output);
		var inactive = new GameObject();
		// Inactive, so the point stays out of FindObjectsOfType for other flocks, while
		// SendMessage still reaches it.
		inactive.SetActive(false);
		var point = inactive.AddComponent<AttractionPoint>();
		point.transform.position = new Vector3(1, 2, 3);
		Field(point, "affectArea").SetValue(point, 4f);

		point.gameObject.SendMessage("OnDrawGizmosSelected");
		Flock(Vector3.zero, 0, point).gameObject.SendMessage("OnDrawGizmosSelected");

		// The cube is centred on the flock at twice the habitat area (10, 1, 10). The sphere
		// radius is the point's affectArea.
		Assert.Equal("RGBA(0, 0, 0, 1) wire sphere at (1, 2, 3), radius 4\nRGBA(1, 1, 0, 1) wire cube at (0, 0, 0), size (20, 2, 20)\n",
			output.ToString().Replace("\r", ""));
	}
}
