/*
 * Builds single game UI components on fresh objects under a ContextHolder and checks the values
 * they set or provide as bound data changes. Small Context classes supply bindable properties:
 * Crop, Field and Pair hold change-notifying properties, and Pick is a selectable item. Scene
 * resets Frames and holds the context, Bind makes context-path or provider bindings, and Child,
 * Add and Text create components on inactive children that are activated only after setup.
 * Non-public fields and methods are reached through reflection, and TestScene.Run or Frames pump
 * frames for components that update over time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.UI.Unity.Setters;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's UI components, each built on a GameObject under a ContextHolder as a scene holds it,
/// read through what they set or provide after a change.
/// </summary>
public class UiComponentTests
{
	/// <summary>
	/// xUnit runs the constructor before each test, so the variable is set for every test.
	/// </summary>
	public UiComponentTests() { Environment.SetEnvironmentVariable("UNITY_LOG", "0"); }

	/// <summary>
	/// Each accessor reads or writes its backing Property, so bindings see every change made
	/// through Ripe and Yield.
	/// </summary>
	class Crop : Context
	{
		readonly Property<bool> ripeProperty = new Property<bool>();
		readonly Property<float> yieldProperty = new Property<float>();

		public Crop(bool ripe, float yield)
		{
			Ripe = ripe;
			Yield = yield;
		}

		public bool Ripe { get { return ripeProperty.Value; } set { ripeProperty.Value = value; } }
		public float Yield { get { return yieldProperty.Value; } set { yieldProperty.Value = value; } }
	}

	class Field : Context
	{
		/// <summary>
		/// Starts with an empty collection, so Crops is not null until it is replaced. Replacing it
		/// is a property change that collection bindings follow, as the filter test shows.
		/// </summary>
		readonly Property<Collection<Crop>> cropsProperty = new Property<Collection<Crop>>(new Collection<Crop>());
		readonly Property<Crop> pickedProperty = new Property<Crop>();
		readonly Property<string> nameProperty = new Property<string>();
		readonly Property<bool> openProperty = new Property<bool>();

		public Collection<Crop> Crops { get { return cropsProperty.Value; } set { cropsProperty.Value = value; } }
		public Crop Picked { get { return pickedProperty.Value; } set { pickedProperty.Value = value; } }
		public string Name { get { return nameProperty.Value; } set { nameProperty.Value = value; } }
		public bool Open { get { return openProperty.Value; } set { openProperty.Value = value; } }
	}

	class Pair : Context
	{
		/// <summary>
		/// Typed as object, so a test can put an int, an enum, a string or null on either side.
		/// </summary>
		readonly Property<object> firstProperty = new Property<object>();
		readonly Property<object> secondProperty = new Property<object>();

		public object First { get { return firstProperty.Value; } set { firstProperty.Value = value; } }
		public object Second { get { return secondProperty.Value; } set { secondProperty.Value = value; } }
	}

	/// <summary>
	/// The selectable item for the selector test; Crop serves there as an item that is not an
	/// ISelectableContext.
	/// </summary>
	class Pick : Context, ISelectableContext
	{
		public bool Selected { get; set; }
	}

	static GameObject Scene(object context)
	{
		Frames.Reset();
		var holder = new GameObject("Holder");
		holder.AddComponent<ContextHolder>().Context = context;
		return holder;
	}

	static DataBinding Bind(string path)
	{
		// A Context binding resolves the path against the nearest ContextHolder's context.
		return new DataBinding { Type = DataBinding.DataBindingType.Context, Path = path };
	}

	static DataBinding Bind(DataProvider provider)
	{
		// A Provider binding reads the value of another component rather than a context path.
		return new DataBinding { Type = DataBinding.DataBindingType.Provider, Provider = provider };
	}

	/// <summary>An inactive child: its components wake when it is activated, after their fields are set.</summary>
	static GameObject Child(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.SetActive(false);
		child.transform.SetParent(parent.transform);
		return child;
	}

	static T Add<T>(GameObject parent, Action<T> setup) where T : Component
	{
		// The child is named after the component type, and setup runs while it is still inactive.
		GameObject child = Child(parent, typeof(T).Name);
		T component = child.AddComponent<T>();
		setup(component);
		child.SetActive(true);
		return component;
	}

	static TextMeshProUGUI Text(GameObject parent, DataBinding data)
	{
		GameObject child = Child(parent, "Text");
		var text = child.AddComponent<TextMeshProUGUI>();
		// The setter writes the bound value into the text component when the child wakes and on
		// every later change.
		child.AddComponent<TMPTextSetter>().Data = data;
		child.SetActive(true);
		return text;
	}

	static void Set(object target, string field, object value)
	{
		// GetField returns null for a name it cannot find, so a wrong field name throws at
		// SetValue.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	[Fact]
	public void ChecksAndListProvidersFollowItemsComingAndGoing()
	{
		var field = new Field();
		GameObject root = Scene(field);
		// Each check or provider is itself a data provider, and the Text bound to it shows its
		// value.
		TextMeshProUGUI empty = Text(root, Bind(Add<IsEmptyCheck>(root, c => c.collectionBinding = Bind("Crops"))));
		TextMeshProUGUI allRipe = Text(root, Bind(Add<AllTrueCheck>(root, c => { c.collectionBinding = Bind("Crops"); c.ItemPropertyPath = "Ripe"; })));
		TextMeshProUGUI sum = Text(root, Bind(Add<SumListItemsProvider>(root, c => { c.collectionBinding = Bind("Crops"); c.ItemPropertyPath = "Yield"; })));
		TextMeshProUGUI index = Text(root, Bind(Add<IndexOfProvider>(root, c => { c.collectionBinding = Bind("Crops"); c.itemBinding = Bind("Picked"); })));
		Func<string> shown = () => string.Join(" ", empty.text, allRipe.text, sum.text, index.text);
		// With no items: empty is true, all-true holds vacuously, the sum is 0, and IndexOf gives
		// -1 for a null Picked.
		Assert.Equal("True True 0 -1", shown());

		var ripe = new Crop(true, 2);
		var green = new Crop(false, 3);
		field.Crops.Add(ripe);
		field.Crops.Add(green);
		field.Picked = green;
		// Traced: not empty, green is not ripe, 2 + 3 = 5, and green sits at index 1.
		Assert.Equal("False False 5 1", shown());
		field.Crops.Remove(ripe);
		// Removing ripe moves green to index 0 and drops the sum to 3.
		Assert.Equal("False False 3 0", shown());
		field.Crops.Clear();
		// Clear brings every value back to its empty-state result.
		Assert.Equal("True True 0 -1", shown());
	}

	[Fact]
	public void FilterListProviderKeepsItemsWhoseBoolPropertyHolds()
	{
		var ripe = new Crop(true, 1);
		var green = new Crop(false, 1);
		var field = new Field();
		field.Crops.Add(ripe);
		field.Crops.Add(green);
		GameObject root = Scene(field);
		FilterListProvider filter = Add<FilterListProvider>(root, p =>
		{
			p.collectionBinding = Bind("Crops");
			p.filter = p.gameObject.AddComponent<FilterByBoolProperty>();
			// propertyName is private, so it is set through reflection before the child wakes.
			Set(p.filter, "propertyName", "Ripe");
		});
		// The test holds onto this one collection; the later asserts show it is refilled in place
		// rather than replaced.
		var kept = (Collection<object>)filter.Value;
		Assert.Equal(new object[] { ripe }, kept);

		green.Ripe = true;
		field.Crops.Invalidate();
		field.Crops.Add(new Crop(false, 1));
		// After green turns ripe and the collection changes, the filter re-runs over all items:
		// green is kept and the new unripe crop is not.
		Assert.Equal(new object[] { ripe, green }, kept);

		var late = new Crop(true, 1);
		// Replacing the whole collection rebinds the filter, and only the ripe crop of the new
		// collection lands in the same kept instance.
		field.Crops = new Collection<Crop> { new Crop(false, 1), late };
		Assert.Equal(new object[] { late }, kept);
	}

	[Fact]
	public void EqualityChecksCompareValuesOfMixedTypes()
	{
		var pair = new Pair();
		GameObject root = Scene(pair);
		GameObject target = Child(root, "Target");
		InequalityCheck differ = Add<InequalityCheck>(root, c => { c.First = Bind("First"); c.Second = Bind("Second"); });
		// Both sides start null and so compare equal, which makes the inequality check false.
		Assert.False((bool)differ.Value);
		Add<ActiveIfCheck>(root, c =>
		{
			c.Target = target;
			c.Conditions = new[] { new ActiveIfCheck.ActiveIfCondition { First = Bind("First"), Second = Bind("Second") } };
		});
		// The target is active only when the two values match. An int matches its digit string and
		// an enum matches its name; null, non-numeric text and a digit string too large for an int
		// do not match.
		foreach (var (first, second, match) in new (object, object, bool)[] { (1, "1", true), (1, null, false), (1, "one", false),
			(1, "99999999999", false), (SurvivalMethods.Clothing, "Clothing", true), (SurvivalMethods.Clothing, "Nothing", false),
			(SurvivalMethods.Clothing, "99999999999", false) })
		{
			pair.Second = second;
			pair.First = first;
			Assert.Equal(match, target.activeSelf);
		}
	}

	[Fact]
	public void ItemSelectorDropsTheSelectionForAnItemThatCannotBeSelected()
	{
		Frames.Reset();
		var selector = new GameObject("Selector").AddComponent<UIScrollViewItemSelector>();
		var first = new Pick();
		var second = new Pick();
		selector.OnItemSelected(first);
		// Selecting an item that is not an ISelectableContext clears the previous selection, so
		// first ends up deselected.
		selector.OnItemSelected(new Crop(true, 1));
		Assert.False(first.Selected);
		selector.OnItemSelected(second);
		Assert.True(second.Selected);
	}

	[Fact]
	public void TutorialStepCheckStopsListeningWhenDestroyed()
	{
		TestScene.Load();
		TutorialContext tutorial = GameStateMachine.Instance.Tutorial;
		FieldInfo handlers = typeof(TutorialContext).GetField("StateChanged", BindingFlags.Instance | BindingFlags.NonPublic);
		// Counts the handlers on the delegate behind StateChanged, or 0 when there are none.
		Func<int> listening = () => ((Delegate)handlers.GetValue(tutorial))?.GetInvocationList().Length ?? 0;
		int before = listening();
		var check = new GameObject("Check").AddComponent<TutorialStepCheck>();
		TestScene.Run(1);
		// One frame after being added, the check has subscribed exactly once.
		Assert.Equal(before + 1, listening());
		UnityEngine.Object.Destroy(check.gameObject);
		// Destroy takes effect at the end of the frame, so one frame runs before the handler count
		// must be back to where it started.
		TestScene.Run(1);
		Assert.Equal(before, listening());
	}

	[Fact]
	public void FloatLerpProviderShowsTheTargetWhenItEnds()
	{
		var crop = new Crop(false, 0);
		GameObject root = Scene(crop);
		FloatLerpProvider lerp = Add<FloatLerpProvider>(root, p =>
		{
			// The curve rises from 0 to 1 by time 0.2; thirty frames are given for the change to
			// finish.
			p.LerpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1));
			p.TargetBinding = Bind("Yield");
		});
		TextMeshProUGUI shown = Text(root, Bind(lerp));
		string atEnd = null;
		// Captures the shown text at the moment the change ends; it must already read the target
		// value, 10.
		lerp.EndChange.AddListener(() => atEnd = shown.text);
		// Two frames let the provider wake and settle at Yield 0 before the target changes.
		TestScene.Run(2);
		crop.Yield = 10;
		TestScene.Run(30);
		Assert.Equal("10", atEnd);
	}

	[Fact]
	public void TextSetterFollowsAPropertyAndLocalizedTextFollowsTheLanguage()
	{
		var field = new Field { Name = "North" };
		GameObject root = Scene(field);
		TextMeshProUGUI name = Text(root, Bind("Name"));
		Assert.Equal("North", name.text);
		field.Name = "South";
		Assert.Equal("South", name.text);

		// The provider shows the current language's string for its key.
		TextMeshProUGUI label = Text(root, Bind(Add<LocalizedStringProvider>(root, p => p.Key = "ISSUE_APHIDS_NAME")));
		LocalizationManager localization = LocalizationManager.Get();
		Assert.Equal(localization.GetString("ISSUE_APHIDS_NAME"), label.text);
		var french = ScriptableObject.CreateInstance<LocalizationData>();
		french.Keys.Add("ISSUE_APHIDS_NAME");
		french.Languages.Add(new LocalizationLanguage { LanguageKey = "fr", Values = { "Pucerons" } });
		// A one-key data set adds a French value; switching language updates the label with no
		// rebinding.
		localization.LoadLocalizationData(french);
		localization.SetLanguage("fr");
		Assert.Equal("Pucerons", label.text);
	}

	[Fact]
	public void UITransitionShowsAndHidesItsTargetOnABoundBool()
	{
		var field = new Field();
		GameObject root = Scene(field);
		GameObject panel = Child(root, "Panel");
		CanvasGroup group = panel.AddComponent<CanvasGroup>();
		panel.SetActive(true);
		// The panel starts active, yet Open being false makes the transition hide it.
		Add<UITransition>(root, t => { t.Target = panel; t.Data = Bind("Open"); });
		TestScene.Run(2);
		Assert.False(panel.activeSelf);

		// True shows the panel with its canvas group interactable, and false hides it again, each
		// after two frames.
		field.Open = true;
		TestScene.Run(2);
		Assert.True(panel.activeSelf);
		Assert.True(group.interactable);
		field.Open = false;
		TestScene.Run(2);
		Assert.False(panel.activeSelf);
	}

	[Fact]
	public void PooledItemsSetterMakesOneObjectPerItemWithItsContext()
	{
		var list = new TestListContext();
		GameObject root = Scene(list);
		var card = new GameObject("Card");
		// The prefab stays inactive, so only active instances under the setter are counted.
		card.SetActive(false);
		card.AddComponent<TextMeshProUGUI>();
		card.AddComponent<TMPTextSetter>().Data = Bind("Text");
		var setter = Add<LayoutGroupItemsSetterPooled>(root, s =>
		{
			s.gameObject.AddComponent<VerticalLayoutGroup>();
			s.Prefab = card;
			s.Data = Bind("List");
		});
		Func<string[]> shown = () => setter.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
			.Select(t => t.GetComponent<TextMeshProUGUI>().text).ToArray();
		Assert.Equal(20, shown().Length);
		Assert.Equal("Item 0", shown()[0]);

		list.List.Remove(list.List[0]);
		// Removing the first item and appending item 20 keeps 20 objects, now showing Item 1 to
		// Item 20. Each object holds its own item as context.
		list.List.Add(new TestListItemContext(20));
		Assert.Equal(20, shown().Length);
		Assert.Equal("Item 1", shown()[0]);
		Assert.Equal("Item 20", shown()[19]);
		Assert.Same(list.List[0], setter.transform.GetChild(0).GetComponent<ContextHolder>().Context);

		// Hidden and shown again in one frame: the clear deferred by the hide does not empty it.
		setter.gameObject.SetActive(false);
		setter.gameObject.SetActive(true);
		TestScene.Run(2);
		Assert.Equal(20, shown().Length);
	}

	[Fact]
	public void VirtualScrollKeepsItsCardsInOrderScrolledForwardAndBack()
	{
		var list = new TestListContext();
		GameObject root = Scene(list);
		var card = new GameObject("Card");
		card.SetActive(false);
		card.AddComponent<RectTransform>();
		card.AddComponent<ContextHolder>();
		ScrollRect scroll = null;
		Add<ScrollRectItemsSetterVirtual>(root, s =>
		{
			scroll = s.GetComponent<ScrollRect>();
			GameObject content = Child(s.gameObject, "Content");
			content.SetActive(true);
			scroll.content = content.AddComponent<RectTransform>();
			s.Prefab = card;
			s.Data = Bind("List");
			// itemWidth is private and set to 100 through reflection.
			Set(s, "itemWidth", 100f);
		});
		// Each shown card as "slot:item"; slots are 110 wide (item 100, spacing 10).
		Func<string> cards = () => string.Join(" ", scroll.content.Cast<Transform>().Where(t => t.gameObject.activeSelf)
			.OrderBy(t => t.localPosition.x)
			.Select(t => (int)(t.localPosition.x / 110) + ":" + ((TestListItemContext)t.GetComponent<ContextHolder>().Context).Text.Substring(5)));
		// The expected text for five cards in slots first to first+4, each showing its own item;
		// for example, slots(2) is "2:2 3:3 4:4 5:5 6:6".
		Func<int, string> slots = first => string.Join(" ", Enumerable.Range(first, 5).Select(i => i + ":" + i));
		TestScene.Run(1);
		Assert.Equal(slots(0), cards());

		// Scrolls forward and then back, checking that the cards are placed and filled in order
		// both ways.
		foreach (var (position, first) in new[] { (0.5f, 9), (0.1f, 2), (0.2f, 4) })
		{
			scroll.horizontalNormalizedPosition = position;
			TestScene.Run(1);
			Assert.Equal(slots(first), cards());
		}

		list.List.Remove(list.List[5]);
		// Removing item 5 while slot 4 is first shifts the later items one slot left, so slot 5
		// now shows item 6.
		Assert.Equal("4:4 5:6 6:7 7:8 8:9", cards());

		// Hidden and shown again in one frame: the clear deferred by the hide does not empty it.
		scroll.gameObject.SetActive(false);
		scroll.gameObject.SetActive(true);
		TestScene.Run(2);
		scroll.horizontalNormalizedPosition = 0.1f;
		TestScene.Run(1);
		// After the hide and show, position 0.1 again shows slots 2 to 6, still without item 5.
		Assert.Equal("2:2 3:3 4:4 5:6 6:7", cards());
	}

	[Fact]
	public void UIGraphFillsVerticesFromItsPoints()
	{
		Frames.Reset();
		var graph = new GameObject("Graph").AddComponent<UIGraph>();
		graph.rectTransform.sizeDelta = new Vector2(200, 100);
		graph.StepSize = 50;
		graph.Series.Add(new UIGraph.SeriesValues { Values = { new Vector2(1, 0), new Vector2(3, 50), new Vector2(6, 100) } });
		// The first series has three points; the second has one point and, by the counts below,
		// adds no geometry.
		graph.Series.Add(new UIGraph.SeriesValues { Values = { new Vector2(2, 10) } });
		MethodInfo populate = typeof(UIGraph).GetMethod("OnPopulateMesh", BindingFlags.Instance | BindingFlags.NonPublic);
		var mesh = new VertexHelper();

		// Curve: each of the 2 segments sampled at 0, 50, ... 200 px, plus the end point: 11 points.
		populate.Invoke(graph, new object[] { mesh });
		// Two vertices per sampled point and two triangles (6 indices) per gap: 11 points give 22
		// vertices and 10 × 6 = 60 indices.
		Assert.Equal(2 * 11, mesh.currentVertCount);
		Assert.Equal(6 * 10, mesh.currentIndexCount);

		graph.UseLines = true;
		populate.Invoke(graph, new object[] { mesh });
		// Line mode uses the first series' points directly: 3 points give 6 vertices, and 2
		// segments × 6 give 12 indices.
		Assert.Equal(2 * 3, mesh.currentVertCount);
		Assert.Equal(6 * 2, mesh.currentIndexCount);
	}

	[Fact]
	public void UIGraphCurveEndsItsLastSegmentAtTheLastPoint()
	{
		Frames.Reset();
		var graph = new GameObject("Graph").AddComponent<UIGraph>();
		var verts = new List<UIVertex>();
		var points = new List<Vector2> { new Vector2(0, 0), new Vector2(10, 0), new Vector2(20, 0) };
		typeof(UIGraph).GetMethod("DrawLine", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(graph, new object[] { verts, new List<int>(), points, Color.white });
		// On a flat line the vertex pairs sit ±2 in y at each point; the pair at indices 4 and 5
		// lands exactly on the last point, x = 20.
		Assert.Equal(new Vector3(10, 2, 0), verts[2].position);
		Assert.Equal(new Vector3(10, -2, 0), verts[3].position);
		Assert.Equal(new Vector3(20, 2, 0), verts[4].position);
		Assert.Equal(new Vector3(20, -2, 0), verts[5].position);
	}

	[Fact]
	public void TestScreenOpensAndClosesThroughTheScreenManager()
	{
		Frames.Reset();
		var manager = new GameObject("Screens").AddComponent<ScreenManager>();
		var screenObject = new GameObject("TestScreen");
		screenObject.SetActive(false);
		CanvasGroup group = screenObject.AddComponent<CanvasGroup>();
		group.alpha = 0;
		var screen = screenObject.AddComponent<TestScreen>();
		bool opened = false;
		// OpenScreen runs as a coroutine and calls the callback when done; eight frames allow for
		// its fade-in.
		manager.StartCoroutine(manager.OpenScreen(screen, () => opened = true));
		TestScene.Run(8);
		Assert.True(opened);
		Assert.True(screenObject.activeSelf);
		Assert.Equal(1f, group.alpha);
		// Opening hands the manager to the screen through the screen's private screenManager
		// field.
		Assert.Same(manager, typeof(GameScreen).GetField("screenManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen));

		// CloseScreen closes the open screen, fading its alpha back to 0 and deactivating it.
		manager.StartCoroutine(manager.CloseScreen());
		TestScene.Run(8);
		Assert.False(screenObject.activeSelf);
		Assert.Equal(0f, group.alpha);
	}
}
