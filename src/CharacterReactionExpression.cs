// Expression reactions; Minor and Mega (Tool) are Small and Big.
public enum CharacterReactionExpression
{
	Small,
	Big,
	Minor = Small,
	Mega = Big
}
