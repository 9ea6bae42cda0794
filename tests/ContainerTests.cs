/*
 * Tests the dependency container: registering by type and key, with an instance, a mapped type or
 * a factory, then resolving, injecting [Inject] properties (keyed and private ones too), wiring
 * two objects that need each other inside an injection scope, and unregistering. The first test
 * uses the shared GContext.container and unregisters everything it added at the end, so later
 * tests in the same process find none of it. The second test uses a fresh Container to check how
 * keys, duplicates, misses and same-id acts and stages are handled.
 */
using eltero.core;
using Example;
using Xunit;

namespace Tests
{
	public class ContainerTests
	{
		interface IWeapon { }
		class Sword : IWeapon { }

		class Knight : IInjectable
		{
			public bool IsInjected { get; set; }
			[Inject] public IWeapon Weapon { get; set; }
			/// <summary>
			/// Private and keyed: the test reads it through SpareWeapon to show that injection
			/// reaches non-public properties and uses the "spare" key.
			/// </summary>
			[Inject("spare")] private IWeapon Spare { get; set; }
			public IWeapon SpareWeapon => Spare;
		}

		class Squire
		{
			[Inject] public Page Page { get; set; }
		}

		class Page
		{
			[Inject] public Squire Squire { get; set; }
		}

		[Fact]
		public void RegistersResolvesInjectsAndUnregisters()
		{
			var container = GContext.container;
			var sword = new Sword();
			Assert.True(container.RegisterInstance<IWeapon>(sword, "spare"));
			container.Register<IWeapon, Sword>();
			var made = 0;
			// made counts factory calls; the assertion below shows two resolves of "sir" build the
			// knight only once.
			container.Register<Knight>(() => { made++; return new Knight(); }, "sir");

			Assert.Same(sword, container.Resolve<IWeapon>("spare"));
			Assert.IsType<Sword>(container.Resolve<IWeapon>());
			// A mapped type resolves to one shared instance, not a new Sword per call.
			Assert.Same(container.Resolve<IWeapon>(), container.Resolve<IWeapon>());

			var knight = container.Resolve<Knight>("sir");
			Assert.Same(knight, container.Resolve<Knight>("sir"));
			Assert.Equal(1, made);
			Assert.Same(container.Resolve<IWeapon>(), knight.Weapon);
			Assert.Same(sword, knight.SpareWeapon);
			// Knight is IInjectable: after Weapon is cleared, resolving the cached knight again
			// leaves it null, so injection is not repeated on that instance.
			knight.Weapon = null;
			container.Resolve<Knight>("sir");
			Assert.Null(knight.Weapon);

			// A knight built outside the container still gets its keyed private weapon from
			// GContext.Inject.
			var plain = new Knight();
			GContext.Inject(plain);
			Assert.Same(sword, plain.SpareWeapon);

			var squire = new Squire();
			var page = new Page();
			// Squire and Page each need the other; after the scope is disposed both properties are
			// filled, though neither was registered when the other was added.
			using (container.InjectionScope())
			{
				container.RegisterInstance(squire);
				container.RegisterInstance(page);
			}
			Assert.Same(page, squire.Page);
			Assert.Same(squire, page.Squire);

			Assert.True(container.Unregister<IWeapon>("spare"));
			// A second unregister of the same key returns false.
			Assert.False(container.Unregister<IWeapon>("spare"));
			Assert.Null(container.Resolve<IWeapon>("spare"));
			container.Unregister<IWeapon>();
			container.Unregister<Knight>("sir");
			container.Unregister<Squire>();
			container.Unregister<Page>();
		}

		[Fact]
		public void KeyRules()
		{
			var container = new Container();
			var first = new Sword();
			// A null key and "" name the same entry, and a second registration under that key
			// returns false and keeps the first instance.
			container.RegisterInstance<IWeapon>(first, null);
			Assert.Same(first, container.Resolve<IWeapon>(""));
			Assert.False(container.RegisterInstance<IWeapon>(new Sword()));
			Assert.Same(first, container.Resolve<IWeapon>());
			Assert.Null(container.Resolve<IWeapon>("missing"));
			// A missing value type resolves to its default, 0 for int.
			Assert.Equal(0, container.Resolve<int>("missing"));

			var act = new UnityEngine.GameObject("act").AddComponent<Act>();
			act.Id = "same";
			var stage = new UnityEngine.GameObject("stage").AddComponent<ListStage>();
			stage.Id = "same";
			// The act and the stage share the id "same" but are kept apart: unregistering the act
			// leaves the stage resolvable.
			container.Register(act);
			container.Register(stage);
			Assert.Same(act, container.ResolveAct("same"));
			Assert.Same(stage, container.ResolveStage("same"));
			Assert.True(container.Unregister((IAct)act));
			Assert.Null(container.ResolveAct("same"));
			Assert.Same(stage, container.ResolveStage("same"));
		}
	}
}
