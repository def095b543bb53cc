/*
 * Holds three independent pieces: a save-dialog panel offering a compression mode list and a state
 * checkbox, a compiler that turns a parsed script tree into bytecode with a float constant pool,
 * and a USB connection built on WinUSBNet. The panel reacts to the base class's FilterChanged
 * event, showing the mode list only for filter mode 1 and the checkbox only for mode 3. Callers
 * read the panel's choices back through GetSelectedMode, GetCurrentValue and IsCheckBoxChecked.
 * The compiler is driven through CompileScript, which first checks that the statements end in an
 * expression statement, then walks statements and expressions recursively into one shared stream,
 * patching jump offsets once their targets are known. The USB class must be opened before
 * ReadBytes, WriteBytes or SendAndReceivePackets can succeed; until then they return
 * ERROR_PORTNOTOPEN.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenleLin.ECUCom;

/// <summary>
/// InitializeComponent sets this EditorBase up as a save dialog with the panel at the bottom,
/// creating the three child controls there; OnLoad fills the mode list, and the handler attached in
/// the constructor toggles the controls.
/// </summary>
public sealed class DelayedSelectorEditor : EditorBase
{
    #region Ctor

#pragma warning disable CA1816
    /// <summary>
    /// Fixed at construction. When false, the mode controls are never shown and GetSelectedMode
    /// reports None whatever the list holds.
    /// </summary>
    private readonly bool showOptions;
    /// <summary>
    /// Backing value for GetStateFlag, which the FilterChanged handler reads to seed the checkbox
    /// when filter mode 3 is chosen; only SetStateFlag changes it, and ticking the box does not.
    /// </summary>
    private bool stateFlag;
#pragma warning restore CA1816
    #endregion

    #region InitComponent
    private System.ComponentModel.IContainer components = null;
    private CheckBox stateCheckBox;
    private System.Windows.Forms.ComboBox modeComboBox;
    private Label modeLabel;
    #endregion

    #region Ctor

    /// <summary>
    /// Creates the editor.
    /// </summary>
    /// <param name="showOptions">Whether the mode selector is shown</param>
    public DelayedSelectorEditor(bool showOptions = true)
    {
        // Must run first, because the lines below and the handler dereference the controls it
        // creates.
        InitializeComponent();
        stateCheckBox.Checked = false;//We need to set these to the state
        stateCheckBox.Visible = false;//machine data before we add handler
        // Runs on each filter change. Any mode other than 1 resets the list to its first entry and
        // hides it, while mode 1 selects the fourth entry and shows it, but only when showOptions
        // is true. Separately, mode 3 shows the checkbox preloaded from GetStateFlag, and every
        // other mode unticks and hides it. For example, mode 3 with options on hides the list and
        // shows the box.
        base.FilterChanged +=
            ((System.Windows.Forms.IWin32Window owner, int mode) =>
            {
                if (mode != 1)
                {
                    // Selecting index 0 needs the items that OnLoad adds, so the filter must not
                    // change before the panel has loaded.
                    modeComboBox.SelectedIndex = 0; modeComboBox.Visible = false; modeLabel.Visible = false;
                }
                else if (this.showOptions)
                {
                    // Index 3 is the fourth item added in OnLoad, the one built with
                    // CompressionPreset.Fast, matching the default chosen there.
                    modeComboBox.SelectedIndex = 3; modeComboBox.Visible = true; modeLabel.Visible = true;
                }

                if (mode == 3)
                {
                    stateCheckBox.Checked = this.GetStateFlag();
                    stateCheckBox.Visible = true;
                    return;
                }
                else
                {
                    stateCheckBox.Checked = false;
                    stateCheckBox.Visible = false;
                    return;
                }
            });
        // Assigned after the handler is attached; the handler reads it only when an event fires
        // later, so it sees this value.
        this.showOptions = showOptions;
        // Hides the mode controls from the start; the handler's mode 1 branch also declines to
        // show them in this case.
        if (showOptions == false)
        {
            modeComboBox.Visible = false;
            modeLabel.Visible = false;
        }
    }
    #endregion Ctor

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        // Adds four descriptors, each pairing two looked-up strings with a preset, in the order
        // None, Maximum, High, Fast; the indexes 0 and 3 used elsewhere depend on this order.
        modeComboBox.Items.Add(new TableArchive.SeriesDescriptor(StringLookup.GetString(-765999985), StringLookup.GetString(-766168460), TableArchive.CompressionPreset.None));
        modeComboBox.Items.Add(new TableArchive.SeriesDescriptor(StringLookup.GetString(-766168530), StringLookup.GetString(-766168520), TableArchive.CompressionPreset.Maximum));
        modeComboBox.Items.Add(new TableArchive.SeriesDescriptor(StringLookup.GetString(-765986108), StringLookup.GetString(-766168349), TableArchive.CompressionPreset.High));
        modeComboBox.Items.Add(new TableArchive.SeriesDescriptor(StringLookup.GetString(-766168420), StringLookup.GetString(-766168426), TableArchive.CompressionPreset.Fast));

        // Makes the Fast entry the default.
        modeComboBox.SelectedIndex = 3;

        // Runs after the items exist, since the width is measured from their text.
        UpdateDropDownWidth();
        // Registers ModeComboBoxDrawItem, which paints an entry from the descriptor's prefix
        // rather than its ToString text.
        modeComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(ModeComboBoxDrawItem);
    }

    private void UpdateDropDownWidth()
    {
        System.Windows.Forms.ComboBox comboBox = modeComboBox;
        // Starts from the current drop-down width, so the list never shrinks. Each item's ToString
        // text is measured in the list's font, truncated to whole pixels, and the widest wins. For
        // example, a current width of 280 and a widest item of 310 gives 310 plus the scroll bar
        // width.
        int width = comboBox.DropDownWidth;
        using (System.Drawing.Graphics graphics = comboBox.CreateGraphics()/*work out required dropdown width*/) { foreach (object item in comboBox.Items) { string text = item.ToString(); int itemWidth = (int)graphics.MeasureString(text, comboBox.Font).Width; if (itemWidth > width) { width = itemWidth; } } }
        comboBox.DropDownWidth = width + System.Windows.Forms.SystemInformation.VerticalScrollBarWidth/*Add safety margin*/;
    }

    /// <summary>
    /// Picks the pattern half of the selected filter entry. Filter is split on '|', and with the
    /// description|pattern layout the 1-based FilterIndex maps to part (FilterIndex-1)*2+1. For
    /// example, "A|*.x|B|*.y" with FilterIndex 2 gives index 3, "*.y", which then has a looked-up
    /// substring removed. A FilterIndex of 0 or less, or an index past the last part, keeps the
    /// looked-up default.
    /// </summary>
    public string GetCurrentValue()
    {
        string value = StringLookup.GetString(-766168227);
        string[] parts = base.Filter.Split(new char[] { '|' });
        int index = ((base.FilterIndex - 1) * 2) + 1;

        if (index > 0)
        {
            if (parts.Length > index) { value = parts[index].Replace(StringLookup.GetString(-766023305), string.Empty); }
        }

        return value;
    }

    /// <summary>
    /// Returns false instead of throwing if the checkbox has not been created. Otherwise it reports
    /// the user's tick, which is kept apart from stateFlag.
    /// </summary>
    public bool IsCheckBoxChecked()
    {
        if (stateCheckBox == null) { return false; } return stateCheckBox.Checked;
    }

    /// <summary>
    /// Unlike IsCheckBoxChecked, this does not check for null. The next FilterChanged event
    /// overwrites the value, with the state flag for mode 3 and false for any other mode.
    /// </summary>
    public void SetCheckBoxChecked(bool value)
    {
        stateCheckBox.Checked = value;
    }
    /// <summary>
    /// Returns None when options are disabled. Otherwise it returns the selected descriptor's
    /// preset, falling back to High when nothing is selected or the selection is not a descriptor.
    /// </summary>
    public TableArchive.CompressionPreset GetSelectedMode()
    {
        if (showOptions == false) { return TableArchive.CompressionPreset.None; }

        TableArchive.SeriesDescriptor selected = modeComboBox?.SelectedItem as TableArchive.SeriesDescriptor;
        if (selected != null) { return selected.GetCompression(); } else { return TableArchive.CompressionPreset.High; }
    }
    public bool GetStateFlag()
    {
        return stateFlag;
    }
    /// <summary>
    /// Only seeds the checkbox on the next switch to filter mode 3; a checkbox already on screen
    /// keeps its tick.
    /// </summary>
    public void SetStateFlag(bool value)
    {
        stateFlag = value;
    }
    /// <summary>
    /// Releases the component container before the base class disposes the controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #region Windows Form Designer generated code

    /// <summary>
    /// Places the three controls at fixed pixel positions and sets up the dialog: no file-exists
    /// check, no automatic extension, save kind, and panel at the bottom. The list is a drop-down
    /// list, so the user can only pick an existing entry.
    /// </summary>
    private void InitializeComponent()
    {
        stateCheckBox = new CheckBox();
        modeComboBox = new System.Windows.Forms.ComboBox();
        modeLabel = new Label();
        SuspendLayout();

        stateCheckBox.AutoSize = true;
        stateCheckBox.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        stateCheckBox.Location = new System.Drawing.Point(198, 0);
        stateCheckBox.Name = StringLookup.GetString(-765993228);
        stateCheckBox.Size = new System.Drawing.Size(216, 17);
        stateCheckBox.TabIndex = 0;
        stateCheckBox.Text = StringLookup.GetString(-766168224);
        stateCheckBox.UseVisualStyleBackColor = true;

        #region Option item

        modeComboBox.AllowDrop = true;
        modeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        modeComboBox.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        modeComboBox.FormattingEnabled = true;
        modeComboBox.Location = new System.Drawing.Point(196, 1);
        modeComboBox.Name = StringLookup.GetString(-766168295);
        modeComboBox.Size = new System.Drawing.Size(280, 21);
        modeComboBox.TabIndex = 13;

        #endregion

        #region Option label

        modeLabel.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8.25f);
        modeLabel.ForeColor = System.Drawing.Color.Black;
        modeLabel.Location = new System.Drawing.Point(98, 4);
        modeLabel.Name = StringLookup.GetString(-766168284);
        modeLabel.Size = new System.Drawing.Size(95, 13);
        modeLabel.TabIndex = 14;
        modeLabel.Text = StringLookup.GetString(-766168117);

        #endregion

        #region Main Control

        AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        Controls.Add(modeLabel);
        Controls.Add(modeComboBox);
        Controls.Add(stateCheckBox);
        base.CheckFileExists = false;
        base.Title = StringLookup.GetString(-766168108);
        base.AddExtension = false;
        base.Placement = PanelPlacement.Bottom;
        base.DialogKind = FileDialogKind.Save;
        Name = StringLookup.GetString(-766168072);
        Size = new System.Drawing.Size(926, 40);
        ResumeLayout(false);
        PerformLayout();

        #endregion

    }
    #endregion

    /// <summary>
    /// An Index of -1 means there is no entry to draw, so it is skipped. The handler casts each
    /// entry to a descriptor, which holds because OnLoad adds only descriptors. It paints the
    /// background, then draws the prefix text in the entry's fore colour within its bounds.
    /// </summary>
    private void ModeComboBoxDrawItem(object sender, DrawItemEventArgs args)
    {
        if (args.Index < 0) { return; } TableArchive.SeriesDescriptor item = (TableArchive.SeriesDescriptor)(modeComboBox.Items[args.Index]); args.DrawBackground();
        using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(args.ForeColor)) { args.Graphics.DrawString(item.GetPrefix(), modeComboBox.Font, brush, args.Bounds); }
    }
}

#region Script Compiler

/// <summary>
/// One instance collects bytecode, constants and local slots through CompileScript, and the getters
/// read the result afterwards. Its state is never reset, so a second compile appends to the first.
/// </summary>
internal sealed class BytecodeCompiler
{
    /// <summary>
    /// Output stream. Jump placeholders are patched in place through GetBuffer, so recorded
    /// positions are offsets into this stream.
    /// </summary>
    private readonly System.IO.MemoryStream code = new System.IO.MemoryStream();
    /// <summary>
    /// Float pool with duplicates removed by bit pattern; the byte that CompileNumber writes after
    /// 1 is an index into it.
    /// </summary>
    private readonly List<float> constants = new List<float>();
    /// <summary>
    /// Maps each declared local name to its slot, counting up from 5; slots 0 to 4 belong to inputs
    /// A to E. The ordinal comparer makes names that differ only in case distinct.
    /// </summary>
    private readonly Dictionary<string, byte> locals = new Dictionary<string, byte>(System.StringComparer.Ordinal);
    public BytecodeCompiler()
    {
    }

    /// <summary>
    /// Returns a copy of the bytes written so far.
    /// </summary>
    public byte[] GetBytecode()
    {
        return code.ToArray();
    }

    /// <summary>
    /// Returns the live list rather than a copy, so changes made by the caller affect any later
    /// compilation.
    /// </summary>
    public List<float> GetConstants()
    {
        return constants;
    }

    public int GetLocalCount()
    {
        return locals.Count;
    }

    #region Compile

    /// <summary>
    /// Rejects the script unless AlwaysReturns finds an ending, then compiles statements in order
    /// and stops after the first top-level expression statement, so later statements emit no code.
    /// For example, a declaration, an expression statement and an assignment compile only the first
    /// two.
    /// </summary>
    public void CompileScript(Block block)
    {
        // An empty statement list has no last statement; its error has position 0 (unknown).
        Statement last = block.Statements.Count > 0 ? block.Statements[block.Statements.Count - 1] : null;
        if (!AlwaysReturns(block.Statements)) { throw new ParseException(ErrorCode.ParseError, StringLookup.GetString(-766294529), last?.Line ?? 0, last?.Column ?? 0); }

        foreach (Statement statement in block.Statements)
        {
            CompileStatement(statement); if (statement is ExpressionStatement) { return; }
        }
    }

    // True once a statement is reached that always ends the script.
    private static bool AlwaysReturns(List<Statement> statements)
    {
        // Scans in order. A top-level expression statement, or an if chain whose arms all end the
        // script, means the list ends. Declarations, assignments and calls never do, and an empty
        // list returns false.
        foreach (Statement statement in statements)
        {
            if (statement is ExpressionStatement)
            {
                return true;
            }

            IfChain chain = statement as IfChain;
            if (chain != null && IfChainAlwaysReturns(chain))
            {
                return true;
            }
        }

        return false;
    }

    private static bool IfChainAlwaysReturns(IfChain chain)
    {
        // If every arm ends with a return the block never falls through.
        if (!(chain.Branches.Count > 0 && chain.Branches[chain.Branches.Count - 1].Condition == null))
        {
            // No else, so control can fall through with no value.
            return false;
        }

        // With a final else present, each arm's body is checked recursively, so nested chains
        // count; a single arm that can fall through makes the whole chain fall through. For
        // example, an if/else where only the if arm has an expression statement gives false.
        foreach (IfBranch branch in chain.Branches)
        {
            if (AlwaysReturns(branch.Body) is false)
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region statement

    /// <summary>
    /// Tries each known statement type by its runtime type; any other type raises InternalError
    /// naming it.
    /// </summary>
    private void CompileStatement(Statement statement)
    {
        LocalDeclaration declaration = statement as LocalDeclaration;
        if (declaration != null) { CompileLocalDeclaration(declaration); return; }

        AssignStatement assignment = statement as AssignStatement;
        if (assignment != null) { CompileAssignment(assignment); return; }

        ExpressionStatement expressionStatement = statement as ExpressionStatement;
        if (expressionStatement != null) { CompileExpressionStatement(expressionStatement); return; }

        IfChain chain = statement as IfChain;
        if (chain != null) { CompileIfChain(chain); return; }

        CallStatement call = statement as CallStatement;
        if (call != null) { CompileCallStatement(call); return; } throw new ParseException(ErrorCode.InternalError, StringLookup.GetString(-766294633) + statement.GetType().Name, statement.Line, statement.Column);
    }

    /// <summary>
    /// Checks run in order: an input name A to E is rejected, then a name already declared anywhere
    /// earlier (locals share one flat scope, so the same name in two if arms also fails), then a
    /// ninth local. The slot is 5 plus the count so far, so the first local gets 5 and the eighth
    /// gets 12.
    /// </summary>
    private void CompileLocalDeclaration(LocalDeclaration declaration)
    {
        if (IsInputName(declaration.Name)) { throw new ParseException(ErrorCode.AssignToInput, StringLookup.GetString(-766294603) + declaration.Name + StringLookup.GetString(-766025229), declaration.Line, declaration.Column); }
        if (locals.ContainsKey(declaration.Name)) { throw new ParseException(ErrorCode.DuplicateLocal, StringLookup.GetString(-766294427) + declaration.Name + StringLookup.GetString(-766294413), declaration.Line, declaration.Column); }
        if (locals.Count >= 8) { int maxLocals = 8; throw new ParseException(ErrorCode.TooManyLocals, StringLookup.GetString(-766294500) + maxLocals.ToString() + StringLookup.GetString(-766025061), declaration.Line, declaration.Column); }
        byte slot = (byte)(5 + locals.Count);
        locals[declaration.Name] = slot;
        CompileExpression(declaration.Value);
        // Writes 3 and then the slot, the same pair CompileAssignment writes after evaluating its
        // value.
        Emit(3);
        Emit(slot);
    }

    /// <summary>
    /// Inputs are read-only, and the target must be a local declared earlier in code order.
    /// </summary>
    private void CompileAssignment(AssignStatement assignment)
    {
        if (IsInputName(assignment.Name)) { throw new ParseException(ErrorCode.AssignToInput, StringLookup.GetString(-766294479) + assignment.Name + StringLookup.GetString(-766025229), assignment.Line, assignment.Column); }
        byte slot; if (!locals.TryGetValue(assignment.Name, out slot)) { throw new ParseException(ErrorCode.UnknownIdentifier, StringLookup.GetString(-766294295) + assignment.Name + StringLookup.GetString(-766294397), assignment.Line, assignment.Column); }

        CompileExpression(assignment.Value);
        Emit(3);
        Emit(slot);
    }

    private void CompileExpressionStatement(ExpressionStatement statement)
    {
        CompileExpression(statement.Value);
        // Closes the value with byte 4; at top level, CompileScript stops after the first such
        // statement.
        Emit(4);
    }

    /// <summary>
    /// Each arm with a condition compiles the condition, then writes 65 and a two-byte placeholder
    /// that is later patched to the next arm's start. Every arm except the last ends with 64 and a
    /// placeholder kept in endJumps, and all of these are patched to the chain's end. The else arm
    /// has no condition, so it has no skip jump. For example, an if/else gives: condition, 65,
    /// [skip], body1, 64, [end], body2, with skip pointing at body2 and end pointing past body2.
    /// </summary>
    private void CompileIfChain(IfChain chain)
    {
        List<int> endJumps = new System.Collections.Generic.List<int>();
        for (int index = 0; index < chain.Branches.Count; index++)
        {
            IfBranch branch = chain.Branches[index];
            int skipJump = -1;
            if (branch.Condition != null)
            {
                CompileExpression(branch.Condition);
                Emit(65);
                skipJump = EmitJumpPlaceholder();
            }
            foreach (Statement statement in branch.Body)
            {
                CompileStatement(statement);
            }
            // The last arm needs no jump, because it already falls through to the chain's end.
            if (index != chain.Branches.Count - 1)
            {
                Emit(64);
                endJumps.Add(EmitJumpPlaceholder());
            }
            if (skipJump >= 0)
            {
                // Patched after the end jump is written, so the skip lands past that jump, on the
                // first byte of the next arm.
                PatchJump(skipJump, (int)code.Length);
            }
        }
        // Patched only now, once the end of the whole chain is known.
        foreach (int jump in endJumps)
        {
            PatchJump(jump, (int)code.Length);
        }
    }
    #endregion

    #region Expression

    /// <summary>
    /// Dispatches on the runtime expression type; an unknown type raises InternalError naming it.
    /// </summary>
    private void CompileExpression(Expression expression)
    {
        NumberLiteral number = expression as NumberLiteral;
        if (number != null) { CompileNumber(number); return; }

        IdentifierExpression identifier = expression as IdentifierExpression;
        if (identifier != null) { CompileIdentifier(identifier); return; }

        UnaryExpression unary = expression as UnaryExpression;
        if (unary != null) { CompileUnary(unary); return; }

        BinaryExpression binary = expression as BinaryExpression;
        if (binary != null) { CompileBinary(binary); return; }

        CallExpression call = expression as CallExpression;
        if (call != null) { CompileCall(call); return; } throw new ParseException(ErrorCode.InternalError, StringLookup.GetString(-766294359) + expression.GetType().Name, expression.Line, expression.Column);
    }

    private void CompileCallStatement(CallStatement statement)
    {
        CompileExpression(statement.Expr);
        // The call's result is followed by 5, unlike expression statements, which end with 4.
        Emit(5);
    }

    private void CompileNumber(NumberLiteral number)
    {
        // The value is converted to float before pooling, so literals that round to the same float
        // share one entry.
        byte index = AddConstant((float)(number.Value), number.Line, number.Column);
        Emit(1);
        Emit(index);
    }

    /// <summary>
    /// Inputs A to E read slots 0 to 4 directly; any other name must be a declared local in slots 5
    /// to 12. Both cases write 2 and then the slot.
    /// </summary>
    private void CompileIdentifier(IdentifierExpression identifier)
    {
        byte slot;
        if (IsInputName(identifier.Name))
        {
            slot = GetInputSlot(identifier.Name);
        }
        else if (!locals.TryGetValue(identifier.Name, out slot))
        {
            throw new ParseException(ErrorCode.UnknownIdentifier, StringLookup.GetString(-766294200) + identifier.Name + StringLookup.GetString(-766025229), identifier.Line, identifier.Column);
        }
        Emit(2);
        Emit(slot);
    }

    private void CompileUnary(UnaryExpression unary)
    {
        // The operand is compiled first, then one opcode follows: the three looked-up operator
        // spellings map to 16, 17 and 18, and anything else is an internal error.
        CompileExpression(unary.Operand);
        if (unary.Op == StringLookup.GetString(-765988582)) { Emit(16); }
        else
            if (unary.Op == StringLookup.GetString(-766032211)) { Emit(17); }
        else
                if (unary.Op == StringLookup.GetString(-766294191)) { Emit(18); }
        else throw new ParseException(ErrorCode.InternalError, StringLookup.GetString(-766294167) + unary.Op + StringLookup.GetString(-766025229), unary.Line, unary.Column);
    }

    /// <summary>
    /// Both operands are compiled first, left before right, then one opcode follows. Operators are
    /// sorted by length and first character: single characters are matched directly, while two- and
    /// three-character ones are compared against looked-up spellings. For example, '+' gives 32 and
    /// '%' gives 36. A null or unmatched operator falls through to InternalError.
    /// </summary>
    private void CompileBinary(BinaryExpression binary)
    {
        CompileExpression(binary.Left);
        CompileExpression(binary.Right);
        string op = binary.Op;
        if (op != null)
            switch (op.Length)
            {
                case 1:
                    switch (op[0]) { case '+': Emit(32); return; case '-': Emit(33); return; case '*': Emit(34); return; case '/': Emit(35); return; case '%': Emit(36); return; case '<': Emit(48); return; case '>': Emit(50); return; case '&': Emit(56); return; case '|': Emit(57); return; case '^': Emit(58); return; }
                    break;
                case 2:
                    switch (op[0])
                    {
                        case '*': if (op == StringLookup.GetString(-766294158)) { Emit(37); return; } break;
                        case '<': if (op == StringLookup.GetString(-766294261)) { Emit(49); return; } if (op == StringLookup.GetString(-766294268)) { Emit(59); return; } break;
                        case '>': if (op == StringLookup.GetString(-766294243)) { Emit(51); return; } if (op == StringLookup.GetString(-766294250)) { Emit(60); return; } break;
                        case '=': if (op == StringLookup.GetString(-766294225)) { Emit(52); return; } break;
                        case '!': if (op == StringLookup.GetString(-766294216)) { Emit(53); return; } break;
                        case 'o': if (op == StringLookup.GetString(-766032217)) { Emit(55); return; } break;
                    }
                    break;
                case 3:
                    if (op == StringLookup.GetString(-766032380)) { Emit(54); return; }
                    break;
            }
        throw new ParseException(ErrorCode.InternalError, StringLookup.GetString(-766294223) + binary.Op + StringLookup.GetString(-766025229), binary.Line, binary.Column);
    }

    private void CompileCall(CallExpression call)
    {
        FunctionInfo function;
        // The function must exist in ParameterTable, and the argument count must equal its
        // Category value.
        if (!ParameterTable.TryFindParameter(call.FunctionName, out function)) { throw new ParseException(ErrorCode.UnknownFunction, StringLookup.GetString(-766294053) + call.FunctionName + StringLookup.GetString(-766025229), call.Line, call.Column); }
        if (call.Arguments.Count != function.Category)
        {
            string[] parts = new string[] { StringLookup.GetString(-766294044), function.Name, StringLookup.GetString(-766294027), function.Category.ToString(), StringLookup.GetString(-766294138), call.Arguments.Count.ToString() };
            throw new ParseException(ErrorCode.ArgumentCountMismatch, string.Concat(parts), call.Line, call.Column);
        }
        // Arguments are compiled left to right, then 80 and the function id are written.
        foreach (Expression argument in call.Arguments) { CompileExpression(argument); } Emit(80); Emit(function.Id);
    }
    #endregion

    #region Inputs

    private static bool IsInputName(string name)
    {
        // Only a single uppercase letter from A to E counts; null, longer names and lowercase
        // letters are not inputs.
        return (name != null) && (name.Length == 1 && name[0] >= 'A' && name[0] <= 'E');
    }

    private static byte GetInputSlot(string name)
    {
        // A gives 0 and E gives 4, below 5, the first local slot.
        byte slot = (byte)(name[0] - 'A');
        return slot;
    }
    #endregion

    #region Constant Pool
    private byte AddConstant(float value, int line, int column)
    {
        // Searches linearly by bit pattern rather than with ==, so 0 and -0 get separate entries.
        // A value already present returns its existing index even when the pool is full.
        int bits = FloatBits(value);
        for (int index = 0; index < constants.Count; index++) { if (FloatBits(constants[index]) == bits) { return (byte)(index); } }
        // The image header counts the constants in one byte, so the pool holds at most 255
        // entries, indexes 0 to 254.
        if (constants.Count >= 255) { throw new ParseException(ErrorCode.TooManyConstants, StringLookup.GetString(-766294097) + 255.ToString() + StringLookup.GetString(-766025061), line, column); }
        // A new value takes the next index; for example, a pool of 3 entries gives index 3.
        constants.Add(value); return (byte)(constants.Count - 1);
    }

    private static int FloatBits(float value)
    {
        // Reinterprets the float's four bytes as an int. Both calls use the machine's byte order,
        // so the round trip keeps the bits unchanged.
        int bits = System.BitConverter.ToInt32(System.BitConverter.GetBytes(value), 0);
        return bits;
    }
    #endregion

    #region Code

    private void Emit(byte value)
    {
        // Every byte written through Emit passes this check, which caps the stream at 65535 bytes;
        // the error carries no source position.
        if (code.Length >= 65535) { int maxLength = 65535; throw new ParseException(ErrorCode.CodeTooLong, StringLookup.GetString(-766293945) + maxLength.ToString() + StringLookup.GetString(-766293905), 0, 0); }
        code.WriteByte(value);
    }

    private int EmitJumpPlaceholder()
    {
        // Writes two zero bytes straight to the stream and returns where they start, for PatchJump
        // to fill in.
        int position = (int)code.Length; code.WriteByte(0); code.WriteByte(0);
        return position;
    }

    private void PatchJump(int position, int target)
    {
        // The offset is counted from the byte after the two-byte slot. For example, a placeholder
        // at 10 patched to target 30 gives next 12 and offset 18, while a target of 5 gives -7.
        int next = position + 2; int offset = target - next;
        if (offset < -32768 || offset > 32767) { throw new ParseException(ErrorCode.JumpOutOfRange, StringLookup.GetString(-766293892) + offset.ToString() + StringLookup.GetString(-766025061), 0, 0); }
        // Stores the offset little-endian: 18 becomes 18, 0 and -7 becomes 249, 255. GetBuffer
        // exposes the stream's backing array, so the bytes change in place without moving the
        // write position.
        byte[] buffer = code.GetBuffer(); buffer[position] = (byte)(offset); buffer[position + 1] = (byte)(offset >> 8);
    }
    #endregion
}
#endregion

#region USB Data Serial Port access library
/// <summary>
/// Open takes the single device that matches a looked-up identifier, transfers use the first
/// interface's pipes, and Close disposes the device.
/// </summary>
public sealed class UsbConnection : ConnectionBase
{
    /// <summary>
    /// Null means closed; IsOpened, and through it every read and write, checks this field.
    /// </summary>
    private MadWizard.WinUSBNet.USBDevice device;
    private string serialNumber;
    public override string GetCommPartnerInfo() { return serialNumber; }
    public void SetSerialNumber(string value) { serialNumber = value; }
    public override FenleLin.ECUCom.ECUConnection.ConnectionKind GetCommType() { return FenleLin.ECUCom.ECUConnection.ConnectionKind.Gen2; }

    #region constructor & destructor

    /// <summary>
    /// Never throws: a missing descriptor, a missing serial number or any exception all yield the
    /// same looked-up fallback string.
    /// </summary>
    private string ReadSerialNumber(MadWizard.WinUSBNet.USBDevice usbDevice)
    {
        string result;
        try
        {
            string value = usbDevice?.Descriptor?.SerialNumber;
            if (value == null)
            {
                value = StringLookup.GetString(-766084963);
            }
            result = value;
        }
        catch (System.Exception)
        {
            result = StringLookup.GetString(-766084963);
        }
        return result;
    }
    #endregion


    public async static System.Threading.Tasks.Task<System.Collections.Generic.List<ItemDescriptor>> GetDeviceListAsync(System.IProgress<ItemDescriptor> progress, System.Threading.CancellationToken token)
    {
        System.Collections.Generic.List<ItemDescriptor> devices = new System.Collections.Generic.List<ItemDescriptor>();
        try
        {
            // Each matching device is added as a LabelItem holding its path. If enumeration
            // throws, the list is returned empty.
            MadWizard.WinUSBNet.USBDeviceInfo[] infos = MadWizard.WinUSBNet.USBDevice.GetDevices(StringLookup.GetString(-766084896));
            for (int index = 0; index < infos.Length; index++)
            {
                string devicePath = infos[index].DevicePath; devices.Add(new LabelItem(devicePath));
            }
        }
        catch (System.Exception)
        {
            return devices;
        }
        return devices;
    }

    #region connection API

    public override ECUComResult Open(ItemDescriptor item)
    {
        // Disposes any previously opened device before the field is replaced.
        Close();	//close before open
        ECUComResult result;
        try
        {
            device = MadWizard.WinUSBNet.USBDevice.GetSingleDevice(StringLookup.GetString(-766084896));
            // A null result, or an exception below, leaves the device null and reports
            // ERROR_CONNECT_NOTARGET.
            if (device != null)
            {
                string serial = ReadSerialNumber(device);
                SetSerialNumber(serial);
                result = ECUComResult.OK;
            }
            else
            {
                result = ECUComResult.ERROR_CONNECT_NOTARGET;
            }
        }
        catch (System.Exception)
        {
            device = null;
            result = ECUComResult.ERROR_CONNECT_NOTARGET;
        }

        return result;
    }
    public override ECUComResult Close()
    {
        // Returns ERROR_PORTNOTOPEN when nothing is open; Open discards this result.
        if (device != null)
        {
            device.Dispose(); device = null; return ECUComResult.OK;
        }
        return ECUComResult.ERROR_PORTNOTOPEN;
    }
    public override bool IsOpened()
    {
        return device != null;
    }
    public override ECUComResult SetReplyTimeout(uint timeout)
    {
        // Accepts any timeout without storing it.
        return ECUComResult.OK;
    }

    public ECUComResult ReadBytes(byte[] buffer, uint count, ref uint bytesRead)
    {
        // Requires an open device and a buffer of at least count bytes. Read failures are written
        // to the console and returned as ERROR_WRITE_DATAERROR.
        if (!IsOpened()) { return ECUComResult.ERROR_PORTNOTOPEN; }
        if (buffer == null || buffer.Length < count) { return ECUComResult.ERROR_WRITE_COMMANDERROR; }

        try
        {
            MadWizard.WinUSBNet.USBInterface usbInterface = device.Interfaces[0];
            // The length check above keeps count within int range, so the cast cannot overflow.
            // bytesRead receives the number of bytes the IN pipe delivered.
            bytesRead = (uint)usbInterface.InPipe.Read(buffer, 0, (int)count);
        }
        catch (System.Exception ex)
        {
            string message = StringLookup.GetString(-766084950) + ex.ToString();
            System.Console.WriteLine(message);
            return ECUComResult.ERROR_WRITE_DATAERROR;
        }
        return ECUComResult.OK;
    }

    private string FormatBytes(byte[] buffer, uint count)
    {
        string text = string.Empty;
        for (int index = 0; index < count; index++)
        {
            text += buffer[index].ToString(StringLookup.GetString(-766084940)); if (index != count - 1)
            { text += StringLookup.GetString(-766025078); }
        }
        return text;
    }

    public ECUComResult WriteBytes(byte[] buffer, uint count, ref uint bytesWritten)
    {
        // Same checks as ReadBytes; count bytes go to the first interface's OUT pipe.
        if (!IsOpened()) { return ECUComResult.ERROR_PORTNOTOPEN; }
        if (buffer == null || buffer.Length < count) { return ECUComResult.ERROR_WRITE_COMMANDERROR; }

        try
        {
            device.Interfaces[0].OutPipe.Write(buffer, 0, (int)count);
        }
        catch (System.Exception ex)
        {
            string message = StringLookup.GetString(-766084950) + ex.ToString();
            System.Console.WriteLine(message);
            return ECUComResult.ERROR_WRITE_DATAERROR;
        }
        return ECUComResult.OK;
    }

    public override ECUComResult SendAndReceivePackets(byte[] writeBuffer, uint writeCount, byte[] readBuffer, uint readCount, ref uint bytesRead)
    {
        uint bytesWritten = 0;
        // Writes first, and a failed write returns its code without attempting the read. bytesRead
        // is only set when the read succeeds.
        ECUComResult writeResult = WriteBytes(writeBuffer, writeCount, ref bytesWritten);
        if (writeResult != ECUComResult.OK)
        { return writeResult; }

        ECUComResult readResult = ReadBytes(readBuffer, readCount, ref bytesRead);
        if (readResult != ECUComResult.OK)
        { return readResult; }

        return ECUComResult.OK;
    }
    #endregion
}
#endregion
