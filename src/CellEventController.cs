/*
 * Relays SourceGrid cell input to handlers that callers register and unregister through paired
 * Add/Remove methods, each backed by a private event. The grid calls the overridden On... methods.
 * Each one raises the matching event with this controller as sender and the original event args,
 * so handlers see no cell context. Keyboard handlers run before the base controller's handling,
 * while mouse, click and focus handlers run after it.
 */
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using System;
using System.Windows.Forms;

public sealed class CellEventController : ControllerBase
{
	/// <summary>
	/// The private events can be raised only from inside this class, so outside code reaches them
	/// only through the Add/Remove methods.
	/// </summary>
	private event MouseEventHandler rightMouseUp;

	private event EventHandler doubleClicked;

	private event EventHandler clicked;

	private event EventHandler focusEntered;

	private event EventHandler insertKeyDown;

	private event EventHandler deleteKeyDown;

	private event EventHandler hKeyDown;

	private event EventHandler vKeyDown;

	private event EventHandler iKeyDown;

	private event EventHandler mKeyDown;

	private event EventHandler sKeyDown;

	private event EventHandler aKeyDown;

	private event EventHandler pageUpKeyDown;

	private event EventHandler pageDownKeyDown;

	/// <summary>
	/// When true, a right-button release moves grid focus to the cell where the mouse went down,
	/// before the right-click handlers run.
	/// </summary>
	public bool FocusOnRightClick;

	public void AddRightMouseUpHandler(MouseEventHandler e)
	{
		rightMouseUp += e;
	}

	public void RemoveRightMouseUpHandler(MouseEventHandler e)
	{
		rightMouseUp -= e;
	}

	public void AddDoubleClickHandler(EventHandler e)
	{
		doubleClicked += e;
	}

	public void RemoveDoubleClickHandler(EventHandler e)
	{
		doubleClicked -= e;
	}

	public void AddClickHandler(EventHandler e)
	{
		clicked += e;
	}

	public void RemoveClickHandler(EventHandler e)
	{
		clicked -= e;
	}

	public void AddFocusEnteredHandler(EventHandler e)
	{
		focusEntered += e;
	}

	public void RemoveFocusEnteredHandler(EventHandler e)
	{
		focusEntered -= e;
	}

	public void AddInsertKeyDownHandler(EventHandler e)
	{
		insertKeyDown += e;
	}

	public void RemoveInsertKeyDownHandler(EventHandler e)
	{
		insertKeyDown -= e;
	}

	public void AddDeleteKeyDownHandler(EventHandler e)
	{
		deleteKeyDown += e;
	}

	public void RemoveDeleteKeyDownHandler(EventHandler e)
	{
		deleteKeyDown -= e;
	}

	public void AddHKeyDownHandler(EventHandler e)
	{
		hKeyDown += e;
	}

	public void RemoveHKeyDownHandler(EventHandler e)
	{
		hKeyDown -= e;
	}

	public void AddVKeyDownHandler(EventHandler e)
	{
		vKeyDown += e;
	}

	public void RemoveVKeyDownHandler(EventHandler e)
	{
		vKeyDown -= e;
	}

	public void AddIKeyDownHandler(EventHandler e)
	{
		iKeyDown += e;
	}

	public void RemoveIKeyDownHandler(EventHandler e)
	{
		iKeyDown -= e;
	}

	public void AddMKeyDownHandler(EventHandler e)
	{
		mKeyDown += e;
	}

	public void RemoveMKeyDownHandler(EventHandler e)
	{
		mKeyDown -= e;
	}

	public void AddSKeyDownHandler(EventHandler e)
	{
		sKeyDown += e;
	}

	public void RemoveSKeyDownHandler(EventHandler e)
	{
		sKeyDown -= e;
	}

	public void AddAKeyDownHandler(EventHandler e)
	{
		aKeyDown += e;
	}

	public void RemoveAKeyDownHandler(EventHandler e)
	{
		aKeyDown -= e;
	}

	public void AddPageUpKeyDownHandler(EventHandler e)
	{
		pageUpKeyDown += e;
	}

	public void RemovePageUpKeyDownHandler(EventHandler e)
	{
		pageUpKeyDown -= e;
	}

	public void AddPageDownKeyDownHandler(EventHandler e)
	{
		pageDownKeyDown += e;
	}

	public void RemovePageDownKeyDownHandler(EventHandler e)
	{
		pageDownKeyDown -= e;
	}

	/// <summary>
	/// Each key is tested in its own if, so exactly one matching event fires per press and the
	/// order of the checks does not matter.
	/// </summary>
	public override void OnKeyDown(SourceGrid.CellContext e, KeyEventArgs p)
	{
		if (p.KeyCode == Keys.Insert)
		{
			insertKeyDown?.Invoke(this, p);
		}
		if (p.KeyCode == Keys.Delete)
		{
			deleteKeyDown?.Invoke(this, p);
		}
		if (p.KeyCode == Keys.I)
		{
			iKeyDown?.Invoke(this, p);
		}
		if (p.KeyCode == Keys.H)
		{
			hKeyDown?.Invoke(this, p);
		}
		if (p.KeyCode == Keys.V)
		{
			vKeyDown?.Invoke(this, p);
		}
		// S and A are skipped while Control is held, so Ctrl+S and Ctrl+A do not reach these
		// handlers; other letters fire regardless of modifiers.
		if (p.KeyCode == Keys.S && !p.Control)
		{
			sKeyDown?.Invoke(this, p);
		}
		if (p.KeyCode == Keys.A && !p.Control)
		{
			aKeyDown?.Invoke(this, p);
		}
		if (p.KeyCode == Keys.M)
		{
			mKeyDown?.Invoke(this, p);
		}
		// Keys.Prior is the Page Up key and Keys.Next is Page Down.
		if (p.KeyCode == Keys.Prior)
		{
			pageUpKeyDown?.Invoke(this, p);
		}
		if (p.KeyCode == Keys.Next)
		{
			pageDownKeyDown?.Invoke(this, p);
		}
		// The base handling runs only after every matching key event has been raised.
		base.OnKeyDown(e, p);
	}

	public override void OnMouseUp(SourceGrid.CellContext e, MouseEventArgs p)
	{
		// The base handling runs first, so right-click handlers see the grid after its default
		// mouse-up processing.
		base.OnMouseUp(e, p);
		if (p.Button == MouseButtons.Right)
		{
			if (FocusOnRightClick)
			{
				// The focus target comes from the mouse-down position, not the release point, so a
				// drag that ends over another cell focuses the cell where it started.
				SourceGrid.Position mouseDownPosition = e.Grid.MouseDownPosition;
				SourceGrid.Position position = new SourceGrid.Position(mouseDownPosition.Row, mouseDownPosition.Column);
				e.Grid.Selection.Focus(position, true);
			}
			// This event fires on every right-button release, whether FocusOnRightClick is true or
			// false.
			this.rightMouseUp?.Invoke(this, p);
		}
	}

	public override void OnDoubleClick(SourceGrid.CellContext e, EventArgs p)
	{
		base.OnDoubleClick(e, p);
		this.doubleClicked?.Invoke(this, p);
	}

	public override void OnClick(SourceGrid.CellContext e, EventArgs p)
	{
		base.OnClick(e, p);
		this.clicked?.Invoke(this, p);
	}

	public override void OnFocusEntered(SourceGrid.CellContext e, EventArgs p)
	{
		base.OnFocusEntered(e, p);
		this.focusEntered?.Invoke(this, p);
	}
}
