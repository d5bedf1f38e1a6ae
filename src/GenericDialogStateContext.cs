using System;
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

/// <summary>
/// A message dialog shared by the whole game, built with chained calls:
/// Clear().SetContent(..).AddButton(..).Show(). A button click runs its callback and then closes
/// the dialog, so callers can poll IsOpen to wait for the answer.
/// </summary>
public class GenericDialogStateContext : Context
{
	private readonly Property<string> titleProperty = new Property<string>();
	private readonly Property<string> contentProperty = new Property<string>();
	private readonly Property<Sprite> iconProperty = new Property<Sprite>();
	private readonly Property<bool> isOpenProperty = new Property<bool>();
	private readonly Collection<GenericDialogButtonContext> buttons = new Collection<GenericDialogButtonContext>();

	public string Title
	{
		get { return this.titleProperty.Value; }
		set { this.titleProperty.Value = value; }
	}

	public string Content
	{
		get { return this.contentProperty.Value; }
		set { this.contentProperty.Value = value; }
	}

	public Sprite Icon
	{
		get { return this.iconProperty.Value; }
		set { this.iconProperty.Value = value; }
	}

	public bool IsOpen
	{
		get { return this.isOpenProperty.Value; }
		set { this.isOpenProperty.Value = value; }
	}

	public Collection<GenericDialogButtonContext> Buttons
	{
		get { return this.buttons; }
	}

	/// <summary>
	/// Empties the texts, icon and buttons; an open dialog stays open.
	/// </summary>
	public GenericDialogStateContext Clear()
	{
		Title = null;
		Content = null;
		Icon = null;
		this.buttons.Clear();
		return this;
	}

	public GenericDialogStateContext SetContent(string content, string title, Sprite icon = null)
	{
		Content = content;
		Title = title;
		Icon = icon;
		return this;
	}

	public GenericDialogStateContext SetContentLoc(string contentKey, string titleKey, Sprite icon = null)
	{
		LocalizationManager loc = LocalizationManager.Get();
		return SetContent(loc.GetString(contentKey), loc.GetString(titleKey), icon);
	}

	/// <summary>
	/// A disabled button shows but does nothing when clicked.
	/// </summary>
	public GenericDialogStateContext AddButton(string label, Action onClick = null, bool disabled = false)
	{
		this.buttons.Add(new GenericDialogButtonContext(this, label, onClick, disabled));
		return this;
	}

	public GenericDialogStateContext AddCancelButton(Action onClick = null, bool disabled = false)
	{
		return AddButton("Cancel", onClick, disabled);
	}

	public GenericDialogStateContext Show()
	{
		IsOpen = true;
		return this;
	}

	public void Close()
	{
		IsOpen = false;
	}
}

/// <summary>
/// One button of the generic dialog.
/// </summary>
public class GenericDialogButtonContext : Context
{
	private readonly Property<string> textProperty = new Property<string>();
	private readonly Property<bool> disabledProperty = new Property<bool>();

	private GenericDialogStateContext dialog;
	private Action onClick;

	public GenericDialogButtonContext(GenericDialogStateContext dialog, string text, Action onClick, bool disabled)
	{
		this.dialog = dialog;
		this.onClick = onClick;
		Text = text;
		Disabled = disabled;
	}

	public string Text
	{
		get { return this.textProperty.Value; }
		set { this.textProperty.Value = value; }
	}

	public bool Disabled
	{
		get { return this.disabledProperty.Value; }
		set { this.disabledProperty.Value = value; }
	}

	public void Click()
	{
		if (Disabled)
		{
			return;
		}
		if (this.onClick != null)
		{
			this.onClick();
		}
		this.dialog.Close();
	}
}
